using System;

namespace Dorvorio.Models.API.Filter
{
    /// <summary>
    /// Reply of ContentFilter/Filter and GenericFilter: the ids of the matching items.
    /// </summary>
    public class GetFilterResultModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public Guid[] result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
