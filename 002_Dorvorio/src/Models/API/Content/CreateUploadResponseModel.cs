namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of an upload that creates a file: the URL of the stored file.
    /// </summary>
    public class CreateUploadResponseModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public string result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
