namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of Content/GetDownloadUrl: a time-limited URL for one file.
    /// </summary>
    public class GetDownloadUrlModel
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
