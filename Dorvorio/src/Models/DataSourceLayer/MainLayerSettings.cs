/*
 * Holds the settings of a main map layer and its sub layers, serving both as IMainLayerSettings
 * and as an IContentModel with the content type "LayerSettings". It can be built empty, from
 * explicit values, or as a copy of any IMainLayerSettings. When copied, each sub layer is
 * rewrapped as a new SubLayerSettings, so the copy's array is separate from the source's.
 */
using Dorvorio.Pres.Layers;
using Dorvorio.Shared.Models.Internal.DataManagement;
using System;
using System.Linq;

namespace Dorvorio.Models.DataSourceLayer
{
    public class MainLayerSettings : IMainLayerSettings, IContentModel
    {
        public string LayerName { get; set; }
        public string ContentType => "LayerSettings";

        public Guid ContentId { get; }

        public int OrderIndex { get; set; }

        public Guid LayerAbove { get; set; }
        public Guid LayerBelow { get; set; }

        public bool IsExpanded { get; set; }
        public bool IsEditable { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Exposes the same array as SubLayerSettings, so assigning a new array changes what this
        /// enumerates.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ISubLayerSettings> SubLayers => SubLayerSettings;

        public SubLayerSettings[] SubLayerSettings { get; set; }

        public MainLayerSettings()
        {
        }

        /// <summary>
        /// copy.SubLayers must not be null, since Select is called on it directly.
        /// </summary>
        public MainLayerSettings(IMainLayerSettings copy) : this(copy.ContentId,
            copy.LayerName, copy.OrderIndex, copy.IsExpanded, copy.IsEditable, copy.IsEnabled,
            copy.SubLayers.Select(l => new SubLayerSettings(l)).ToArray())
        {
        }

        public MainLayerSettings(Guid contentId, string name, int orderIndex, bool isExpanded, bool idEditable, bool isEnabled, SubLayerSettings[] subLayers)
        {
            ContentId = contentId;
            LayerName = name;
            OrderIndex = orderIndex;
            IsExpanded = isExpanded;
            IsEditable = idEditable;
            IsEnabled = isEnabled;
            SubLayerSettings = subLayers;
        }
    }
}
