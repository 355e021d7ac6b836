namespace Dorvorio.Shared.Models.API.Content
{
    /// <summary>
    /// A stored filter-data item, found by the content it refers to.
    /// </summary>
    public class FilterDataDto
    {
        /// <summary>
        /// The stored document's id, the same value as ContentId.
        /// </summary>
        public string id { get; set; }
        public string ContentId { get; set; }
        public string ReferenceContentId { get; set; }
    }
}
