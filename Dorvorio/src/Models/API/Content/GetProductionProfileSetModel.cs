using Dorvorio.Core.Portfolio;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a production-profile-set search.
    /// </summary>
    public class GetProductionProfileSetModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public ProfileSetDto[] result { get; set; }
    }
}
