using System;
using System.Collections.Generic;
using Dorvorio.Pres.Layers;

namespace Dorvorio.Models.DataSourceLayer
{
    /// <summary>
    /// Display settings of a main layer (a loaded data source) and of its sub-layers.
    /// </summary>
    public interface IMainLayerSettings
    {
        Guid ContentId { get; }
        string LayerName { get; }
        int OrderIndex { get; }
        Guid LayerAbove { get; }
        Guid LayerBelow { get; }
        bool IsExpanded { get; }
        bool IsEditable { get; }
        bool IsEnabled { get; }
        IEnumerable<ISubLayerSettings> SubLayers { get; }
    }
}
