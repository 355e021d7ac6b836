using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.GeoJson.Models
{
    /// <summary>
    /// An interface to implement an object that has a line string geometry as GeoJson
    /// </summary>
    public interface ILineStringObject
    {
        /// <summary>
        /// Retrieve the geometry of the object
        /// </summary>
        LineString GetLineString();
    }
}
