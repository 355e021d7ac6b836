namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of Content/Get: one content entry in the service envelope.
    /// </summary>
    public class GetSingleContentModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public Result result { get; set; }
        public bool success { get; set; }
    }
}
