namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs
{
    /// <summary>
    /// What a plot track item draws: its source and the items picked from it.
    /// </summary>
    public class PlotModelData
    {
    }
}
