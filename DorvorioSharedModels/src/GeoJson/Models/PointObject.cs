using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.GeoJson.Models
{
    /// <summary>
    /// Base class for an object that has a point geometry as GeoJson
    /// </summary>
    public abstract class PointObject : IPointObject
    {
        private readonly Point _point;

        protected PointObject(Point point)
        {
            _point = point;
        }

        protected PointObject(double latitude, double longitude) : this(new Point(new Position(latitude, longitude)))
        {
        }

        /// <summary>
        /// Retrieve the geometry of the object
        /// </summary>
        public Point GetPoint()
        {
            return _point;
        }
    }
}
