using System.Collections.Generic;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a raw-data search: each stored raw item as a property map, ContentId among them.
    /// </summary>
    public class GetRawDataModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public Dictionary<string, object>[] result { get; set; }
    }
}
