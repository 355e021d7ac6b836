namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of an upload that creates a file: the URL of the stored file.
    /// </summary>
    public class CreateUploadResponseModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public string result { get; set; }
    }
}
