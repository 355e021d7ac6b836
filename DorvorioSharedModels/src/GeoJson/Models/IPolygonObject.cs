using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.GeoJson.Models
{
    /// <summary>
    /// An interface to implement an object that has a polygon geometry as GeoJson
    /// </summary>
    public interface IPolygonObject
    {
        /// <summary>
        /// Retrieve the geometry of the object
        /// </summary>
        Polygon GetPolygon();
    }
}
