namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply listing content entries, such as Content/GetAllContentOfType and Content/ContentList.
    /// </summary>
    public class GetMultipleContentModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public Result[] result { get; set; }
    }
}
