using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// Data that can feed a plot; it may show an item under another name than the item's own.
    /// </summary>
    public interface IPlottableMetaData
    {
        string OverrideName(PlotSource source, IPlotItem item);
    }
}
