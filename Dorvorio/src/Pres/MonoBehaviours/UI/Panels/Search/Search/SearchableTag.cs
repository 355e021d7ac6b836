namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Search.Search
{
    /// <summary>
    /// A tag the search can offer: its label and the group it is listed under.
    /// </summary>
    public class SearchableTag
    {
    }
}
