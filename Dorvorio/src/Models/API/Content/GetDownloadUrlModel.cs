namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of Content/GetDownloadUrl: a time-limited URL for one file.
    /// </summary>
    public class GetDownloadUrlModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public string result { get; set; }
    }
}
