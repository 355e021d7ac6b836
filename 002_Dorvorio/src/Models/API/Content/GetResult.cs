namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply whose result is a single plain value, such as a download URL; result.ToString() gives it.
    /// </summary>
    public class GetResult
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public object result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
