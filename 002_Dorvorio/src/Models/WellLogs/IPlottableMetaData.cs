using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// Data that can feed a plot: it has depths and values, names its own log type, and may show
    /// an item under another name than the item's own.
    /// </summary>
    public interface IPlottableMetaData
    {
        LogType Type { get; }
        double[] DepthValues { get; }
        bool HasData { get; }
        string OverrideName(PlotSource source, IPlotItem item);
    }
}
