using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.GeoJson.Models
{
    /// <summary>
    /// Base class for an object that has a polygon geometry as GeoJson
    /// </summary>
    public abstract class PolygonObject : IPolygonObject
    {
        private readonly Polygon _polygon;

        protected PolygonObject(Polygon polygon)
        {
            _polygon = polygon;
        }

        /// <summary>
        /// Retrieve the geometry of the object
        /// </summary>
        public Polygon GetPolygon()
        {
            return _polygon;
        }
    }
}
