namespace Dorvorio.Shared.Models.API.Content
{
    /// <summary>
    /// Reply of the filter-data search for one content item.
    /// </summary>
    public class GetFilterDataForContentModel
    {
        public FilterDataDto[] result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
