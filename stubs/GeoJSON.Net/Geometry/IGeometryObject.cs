// Stands in for GeoJSON.Net (not served by NuGet): the geometry interface; Json.NET reads it by its "type".
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    /// <summary>
    /// A GeoJSON geometry.
    /// </summary>
    [JsonConverter(typeof(GeometryConverter))]
    public interface IGeometryObject
    {
        GeoJSONObjectType Type { get; }
    }
}
