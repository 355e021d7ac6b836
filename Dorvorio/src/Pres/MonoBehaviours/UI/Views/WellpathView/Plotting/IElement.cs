namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// A chemical plot item: a trace element, a major element (oxide) or a ratio of two of them.
    /// </summary>
    public interface IElement : IPlotItem
    {
    }
}
