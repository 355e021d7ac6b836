namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// Flex fills the graph exactly but is the slowest layout.
    /// </summary>
    public enum LayoutType
    {
        Custom,             // Custom scale and no fitting at all
        VerticalFitted,       // Fit all bars to fill the axis (all plots have at least minSize)
        Flex    // Intelligent yet time consuming plot of all bars. Result fills graph exactly,
    }
}
