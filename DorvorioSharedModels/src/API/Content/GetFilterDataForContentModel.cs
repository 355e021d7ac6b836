namespace Dorvorio.Shared.Models.API.Content
{
    /// <summary>
    /// Reply of the filter-data search for one content item.
    /// </summary>
    public class GetFilterDataForContentModel
    {
        public FilterDataDto[] result { get; set; }
    }
}
