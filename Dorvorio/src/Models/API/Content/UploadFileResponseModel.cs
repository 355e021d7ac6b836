namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of Content/Upload: the URL of the stored file.
    /// </summary>
    public class UploadFileResponseModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public string result { get; set; }
    }
}
