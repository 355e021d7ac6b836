namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Search.Search
{
    /// <summary>
    /// A tag the search can offer: its label and the group it is listed under.
    /// </summary>
    public class SearchableTag
    {
        public string Label { get; }
        public TagGrouping Grouping { get; }

        public SearchableTag(string label, TagGrouping grouping)
        {
            Label = label;
            Grouping = grouping;
        }
    }
}
