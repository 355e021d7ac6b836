using System;

namespace Dorvorio.Models.API.Filter
{
    /// <summary>
    /// Reply of ContentFilter/Filter and GenericFilter: the ids of the matching items.
    /// </summary>
    public class GetFilterResultModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public Guid[] result { get; set; }
    }
}
