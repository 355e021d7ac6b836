// Stands in for GeoJSON.Net (not served by NuGet): a GeoJSON Feature (geometry, properties, id, bbox).
using System.Collections.Generic;
using System.Reflection;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GeoJSON.Net.Feature
{
    /// <summary>
    /// A geometry with a property bag. Properties is never null; built from an object, it holds that
    /// object's public properties under their JSON names.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Feature
    {
        [JsonConstructor]
        public Feature(IGeometryObject geometry, IDictionary<string, object> properties = null, string id = null)
        {
            Geometry = geometry;
            Properties = properties ?? new Dictionary<string, object>();
            Id = id;
        }

        public Feature(IGeometryObject geometry, object properties, string id = null)
            : this(geometry, PropertiesOf(properties), id)
        {
        }

        [JsonProperty("type", Order = 0)]
        [JsonConverter(typeof(StringEnumConverter))]
        public GeoJSONObjectType Type => GeoJSONObjectType.Feature;

        [JsonProperty("id", Order = 1, NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; }

        [JsonProperty("bbox", Order = 2, NullValueHandling = NullValueHandling.Ignore)]
        public double[] BoundingBoxes { get; set; }

        [JsonProperty("geometry", Order = 3, NullValueHandling = NullValueHandling.Include)]
        public IGeometryObject Geometry { get; }

        [JsonProperty("properties", Order = 4, NullValueHandling = NullValueHandling.Include)]
        public IDictionary<string, object> Properties { get; }

        private static IDictionary<string, object> PropertiesOf(object source)
        {
            if (source == null || source is IDictionary<string, object>)
            {
                return (IDictionary<string, object>)source;
            }

            var result = new Dictionary<string, object>();
            foreach (var property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 ||
                    property.GetCustomAttribute<JsonIgnoreAttribute>() != null)
                {
                    continue;
                }

                // Keys follow JsonProperty names and JsonIgnore properties are skipped here.
                // GeoJSON.Net's Feature keys each public property by its CLR name.
                var name = property.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? property.Name;
                result[name] = property.GetValue(source);
            }

            return result;
        }
    }
}
