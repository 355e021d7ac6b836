namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// Shapes a plot can be drawn with.
    /// </summary>
    public enum PlotType
    {
        Bar,        // Rectangular bars
        Scatter,     // Free moving dot
        Pie
    }
}
