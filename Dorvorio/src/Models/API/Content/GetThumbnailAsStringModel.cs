namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of Content/GetThumbnailFromUrl: the resized image as a Base64 string.
    /// </summary>
    public class GetThumbnailAsStringModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public string result { get; set; }
    }
}
