using Dorvorio.Core.Portfolio;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of a scenario search.
    /// </summary>
    public class GetScenariosModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public ScenarioDto[] result { get; set; }
    }
}
