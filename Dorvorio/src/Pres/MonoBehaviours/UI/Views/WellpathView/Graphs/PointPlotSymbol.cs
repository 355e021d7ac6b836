/*
 * Point symbols: circle or casing shoe.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs
{
    public enum PointPlotSymbol
    {
        Circle,
        CasingShoe
    }
}
