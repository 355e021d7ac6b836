/*
 * Holds the ruler tools as content with no data source loader; features sent to it are ignored and
 * removal does nothing.
 */
using System.Collections.Generic;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.Input;
using GeoJSON.Net.Feature;

namespace Dorvorio.Pres.Content
{
    /// <summary>
    /// A content holder for Editables
    /// </summary>
    public class ToolsContent : AbstractContent
    {
        public ToolsContent(string name) : base(name, null)
        {
            // Layer creation is deferred through InputHandler.CallNextFrame instead of running
            // inside the constructor.
            InputHandler.Instance.CallNextFrame(() => GetLayer(), 1);
        }

        protected override MainLayer LayerConstructor()
        {
            // Settings start as editable settings for this content and are then changed to the
            // default main layer settings from LayerManager.
            return new ToolsMainLayer(ContentId, "Rulers",
                new EditableMainLayerSettings(ContentId)
                    .ChangeTo(LayerManager.Instance.DefaultLayerSettings.GetDefaultMainLayerSettings(this)), this);
        }

        public override void CreateOrUpdate(IEnumerable<Feature> features, Dorvorio.Core.DataLayer.IEditableSublayer layer, bool checkForUpdate)
        {
        }

        public override void RemoveContent()
        {
        }
    }
}
