using System;
using Newtonsoft.Json.Linq;

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A "WellboreData" record of the content service, e.g. Type "Cores" from Source "NPD", linked
    /// to its wellbore by ReferenceContentId.
    /// </summary>
    public class WellMetadata : IWellMetadata
    {
        public Guid ReferenceContentId { get; set; }
        public string Type { get; set; }
        public string Source { get; set; }
        public JToken Values { get; set; }
    }
}
