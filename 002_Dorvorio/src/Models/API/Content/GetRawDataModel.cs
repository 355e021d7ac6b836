using System.Collections.Generic;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a raw-data search: each stored raw item as a property map, ContentId among them.
    /// </summary>
    public class GetRawDataModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public Dictionary<string, object>[] result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
