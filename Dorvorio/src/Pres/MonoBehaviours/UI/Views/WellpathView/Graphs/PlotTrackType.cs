namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs
{
    /// <summary>
    /// Each new value also needs its own mapping in GraphFactory.
    /// </summary>
    public enum PlotTrackType  // Add on every new one -> Require mapping GraphFactory
    {
        Basic,          // Single scale - vertical rendering that can contain one, multiple or stacked plot items depending on configuration and plotting input.
        /// <summary>
        /// A multi scale track needs PlotItemPoint items.
        /// </summary>
        MultiScale      // REQUIRES PlotItemPoint! - Vertical rendering that can contain N logarithmically scaled plot items based on configuration and plotting input
    }
}
