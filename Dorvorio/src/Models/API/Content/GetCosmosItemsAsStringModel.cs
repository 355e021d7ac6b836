namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply carrying stored items as raw JSON; result.ToString() gives the JSON array, which callers parse into their own types.
    /// </summary>
    public class GetCosmosItemsAsStringModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public object result { get; set; }
        public bool success { get; set; }
    }
}
