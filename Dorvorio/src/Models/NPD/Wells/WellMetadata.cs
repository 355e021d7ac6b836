using Newtonsoft.Json.Linq;

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A "WellboreData" record of the content service, e.g. Type "Cores" from Source "NPD".
    /// </summary>
    public class WellMetadata : IWellMetadata
    {
        public string Source { get; set; }
        public JToken Values { get; set; }
    }
}
