namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply whose result is a single plain value, such as a download URL; result.ToString() gives it.
    /// </summary>
    public class GetResult
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public object result { get; set; }
    }
}
