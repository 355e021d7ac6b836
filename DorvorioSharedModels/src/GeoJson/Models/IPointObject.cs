using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.GeoJson.Models
{
    /// <summary>
    /// An interface to implement an object that has a point geometry as GeoJson
    /// </summary>
    public interface IPointObject
    {
        /// <summary>
        /// Retrieve the geometry of the object
        /// </summary>
        Point GetPoint();
    }
}
