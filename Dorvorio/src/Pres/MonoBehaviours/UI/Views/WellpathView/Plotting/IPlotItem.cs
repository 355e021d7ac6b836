/*
 * Plottable item with a symbol, name, color and item type.
 */
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    public interface IPlotItem
    {
        string Symbol { get; }
        string Name { get; }
        /// <summary>
        /// The type is fully qualified because UnityEngine is not imported here.
        /// </summary>
        UnityEngine.Color Color { get; }

        PlotItemType ItemType { get; }
    }
}
