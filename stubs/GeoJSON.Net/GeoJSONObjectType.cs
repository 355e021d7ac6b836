// Stands in for GeoJSON.Net (not served by NuGet): the GeoJSON object types.
namespace GeoJSON.Net
{
    /// <summary>
    /// The "type" member of a GeoJSON object, written and read as its name.
    /// </summary>
    public enum GeoJSONObjectType
    {
        Point,
        MultiPoint,
        LineString,
        MultiLineString,
        Polygon,
        MultiPolygon,
        GeometryCollection,
        Feature,
        FeatureCollection
    }
}
