/*
 * Serializable form of IMainLayerSettings. The constructor flattens a settings object into public
 * fields, storing ContentId as a string. ToNiceObject rebuilds a MainLayerSettings, filling in
 * defaults when the name or id is missing.
 */
using System;
using Dorvorio.IO.Serialization;
using System.Linq;

namespace Dorvorio.Models.DataSourceLayer
{
    public class MainLayerSettingsJson : ISerializable<IMainLayerSettings>
    {
        public string Name;
        public string ContentId;
        public int OrderIndex;
        public Guid LayerAbove;
        public Guid LayerBelow;
        public bool IsExpanded;
        public bool IsEditable;
        public bool IsEnabled;

        public SubLayerSettingsJson[] SubLayers;

        public MainLayerSettingsJson()
        {
        }

        public MainLayerSettingsJson(IMainLayerSettings info)
        {
            ContentId = info.ContentId.ToString();
            Name = info.LayerName;
            OrderIndex = info.OrderIndex;
            LayerAbove = info.LayerAbove;
            LayerBelow = info.LayerBelow;
            IsExpanded = info.IsExpanded;
            IsEditable = info.IsEditable;
            IsEnabled = info.IsEnabled;

            // A null sub layer sequence stays null instead of becoming an empty array.
            SubLayers = info.SubLayers?.Select(x => new SubLayerSettingsJson(x)).ToArray();
        }

        public IMainLayerSettings ToNiceObject()
        {
            // The as cast yields a null entry for any converted sub layer that is not a
            // SubLayerSettings; a null SubLayers array stays null.
            var subLayers = SubLayers?.Select(l => l.ToNiceObject() as Dorvorio.Pres.Layers.SubLayerSettings).ToArray();

            // Besides setting the default name, this writes it back into this object's own Name
            // field.
            if (Name == null)
            {
                Name = "Layer"; 
            }

            Guid contentId;
            // A missing id gets a fresh random Guid on every call, so two conversions of the same
            // JSON produce different ids. A non-empty string that is not a valid Guid, including
            // whitespace, makes Guid.Parse throw FormatException.
            if(ContentId == null || ContentId.Equals(string.Empty))
            {
                contentId = Guid.NewGuid();
            }
            else
            {
                contentId = Guid.Parse(ContentId);
            }
            return new MainLayerSettings(contentId, Name, OrderIndex, IsExpanded, IsEditable, IsEnabled, subLayers)
            {
                LayerAbove = LayerAbove, LayerBelow = LayerBelow
            };
        }
    }
}
