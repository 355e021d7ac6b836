using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.GeoJson.Models
{
    /// <summary>
    /// An interface to implement an object that has a multi polygon geometry as GeoJson
    /// </summary>
    public interface IMultiPolygonObject
    {
        /// <summary>
        /// Retrieve the geometry of the object
        /// </summary>
        MultiPolygon GetMultiPolygon();
    }
}
