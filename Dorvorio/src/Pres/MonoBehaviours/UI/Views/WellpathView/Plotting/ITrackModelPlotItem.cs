/*
 * Plot item that carries the PlotModelData used by a track.
 */
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    public interface ITrackModelPlotItem
    {
        PlotModelData PlotModel { get; }
    }
}
