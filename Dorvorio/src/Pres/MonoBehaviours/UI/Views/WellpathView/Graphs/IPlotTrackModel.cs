using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs
{
    /// <summary>
    /// Describes a plot track: its type, source, grid spacing and settings.
    /// </summary>
    public interface IPlotTrackModel
    {
        PlotTrackType TrackType { get; }
        PlotSource PlotSource { get; }

        // Can change the PlotInput for this track or is the PlotInput static
        bool CanChangeSelection { get; }

        // If this track type has a scale control which is LOCKED, e.g. it is not changeable
        bool HasLockedScale { get; }

        /// <summary>
        /// The spacing of the depth grid, in UTM meters.
        /// </summary>
        float GridDepthIntervalUtmMeters { get; set; }

        PlotSettingsDto Settings { get; set; }
    }
}
