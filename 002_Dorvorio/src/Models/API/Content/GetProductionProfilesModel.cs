using Dorvorio.Core.Portfolio;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a production-profile search.
    /// </summary>
    public class GetProductionProfilesModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public ProductionProfileDto[] result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
