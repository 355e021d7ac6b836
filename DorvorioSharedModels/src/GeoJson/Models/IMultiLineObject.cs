using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.GeoJson.Models
{
    /// <summary>
    /// An interface to implement an object that has a multi line string geometry as GeoJson
    /// </summary>
    public interface IMultiLineObject
    {
        /// <summary>
        /// Retrieve the geometry of the object
        /// </summary>
        MultiLineString GetMultiLineString();
    }
}
