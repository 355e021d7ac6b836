using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs
{
    /// <summary>
    /// What a plot track item draws: its source and the items picked from it.
    /// </summary>
    public class PlotModelData
    {
        public PlotSource Source { get; }
        public IPlotItem[] Selection { get; }

        public PlotModelData(PlotSource source, IPlotItem[] selection)
        {
            Source = source;
            Selection = selection;
        }
    }
}
