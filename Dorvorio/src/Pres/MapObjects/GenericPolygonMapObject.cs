/*
 * Polygon map object that the user can edit, save and delete. A double click hands it to
 * ToolsManager as the polygon to edit. SaveToCloudImport opens the import modal on a one-feature
 * collection. DeleteObject first shows a delete warning and only does the removal in the confirm
 * callback.
 */
using System;
using System.Collections.Generic;

using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import;
using Dorvorio.Shared.Models.Internal.DataManagement;

using GeoJSON.Net.Feature;

namespace Dorvorio.Pres.MapObjects
{
    /// <summary>
    /// This map object implementation is a direct port of GenericObject in Desktop
    /// </summary>
    public class GenericPolygonMapObject : AbstractPolygonMapObject
    {
        public override DataType DataType { get; }
        public override Action OnPropertiesUpdated { get; set; }

        public GenericPolygonMapObject(Feature f, SubLayer layer) : base(f, layer) { }

        protected override void OnDoubleClick()
        {
            // Hands this object to the tools manager as the polygon to edit.
            ToolsManager.Instance.SetPolygonMapObjectToEdit(this);
        }

        public void SaveToCloudImport()
        {
            // Wraps this object's Feature in a one-item collection so the generic-feature import
            // flow can take it.
            UiManager.Instance.Canvases.MainCanvas.ModalsContainer.GetModal<ImportModal>().ShapeImport
                .OpenAndInitGeometryImport(new FeatureCollection(new List<Feature>() { Feature }), Core.Import.ImportType.GenericFeature);
        }
        
        public void DeleteObject()
        {
            var tools = ToolsManager.Instance;
            UiManager.Instance.Canvases.MainCanvas.DeleteWarning.SetWarning(null, ()=>
            {
                // Removes the object from the tools layer and marks the tools dirty for saving
                // before Dispose releases it.
                tools.PolygonsLayer.RemoveAndDeleteMapObjects(new[] { this });
                tools.DirtySaveAllTools();
                Dispose();
            }, "Delete", "");
        }
    }
}
