using Dorvorio.Pres.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// A lithostratigraphic unit (group or formation) between two depths of a wellbore, with a
    /// fixed colour made from its name.
    /// </summary>
    public class LithoStratigraphy
    {
        [JsonProperty("Formation Name")] public string FormationName { get; set; }
        [JsonProperty("Top Depth")] public double TopDepth { get; set; }
        [JsonProperty("Base Depth")] public double BaseDepth { get; set; }

        public FloatRange DepthRange => new FloatRange((float) TopDepth, (float) BaseDepth);
        public Color Color => StratigraphyExtensions.GetStratigraphyColor(FormationName);
    }
}
