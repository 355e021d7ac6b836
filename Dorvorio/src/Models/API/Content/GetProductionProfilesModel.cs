using Dorvorio.Core.Portfolio;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a production-profile search.
    /// </summary>
    public class GetProductionProfilesModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public ProductionProfileDto[] result { get; set; }
    }
}
