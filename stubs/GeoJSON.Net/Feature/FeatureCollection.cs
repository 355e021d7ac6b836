// Stands in for GeoJSON.Net (not served by NuGet): a GeoJSON FeatureCollection.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GeoJSON.Net.Feature
{
    /// <summary>
    /// A list of features; CRS holds the file's "crs" member as read (null when absent).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FeatureCollection
    {
        public FeatureCollection() : this(new List<Feature>())
        {
        }

        [JsonConstructor]
        public FeatureCollection(List<Feature> features)
        {
            Features = features ?? new List<Feature>();
        }

        [JsonProperty("type", Order = 0)]
        [JsonConverter(typeof(StringEnumConverter))]
        public GeoJSONObjectType Type => GeoJSONObjectType.FeatureCollection;

        [JsonProperty("crs", Order = 1, NullValueHandling = NullValueHandling.Ignore)]
        public JToken CRS { get; set; }

        [JsonProperty("features", Order = 2)]
        public List<Feature> Features { get; }
    }
}
