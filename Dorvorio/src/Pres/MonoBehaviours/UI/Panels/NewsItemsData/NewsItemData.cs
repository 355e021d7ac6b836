namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.NewsItemsData
{
    /// <summary>
    /// One featured news item: its title, the feed source it came from, the provider whose logo
    /// it shows, and its date.
    /// </summary>
    public class NewsItemData
    {
    }
}
