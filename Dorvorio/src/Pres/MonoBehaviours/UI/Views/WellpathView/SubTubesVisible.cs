/*
 * Mutable flags for which sub-tubes are shown, plus the welltop PlotSource; a default value leaves
 * every flag false.
 */
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView
{
    public struct SubTubesVisible
    {
        public PlotSource WelltopSource;
        public bool ShowColors;
        public bool ShowLabels;
        public bool ShowCuttingsPhotoStrip;
        public bool ShowCpiTubes;
    }
}
