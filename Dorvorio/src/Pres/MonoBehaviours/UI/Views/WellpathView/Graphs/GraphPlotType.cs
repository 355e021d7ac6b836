/*
 * Graph plot styles: bar, line and point.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs
{
    public enum GraphPlotType
    {
        Bar,
        Line,
        Point
    }
}
