// Stands in for GeoJSON.Net (not served by NuGet): the LineString geometry (also a polygon's ring).
using System.Collections.Generic;

namespace GeoJSON.Net.Geometry
{
    public class LineString : MultiPartGeometry<IPosition>
    {
        public LineString(IEnumerable<IPosition> coordinates) : base(GeoJSONObjectType.LineString, coordinates)
        {
        }

        /// <summary>
        /// True when the first and last positions are the same.
        /// </summary>
        public bool IsClosed()
        {
            return Coordinates.Count > 0 && Equals(Coordinates[0], Coordinates[Coordinates.Count - 1]);
        }

        /// <summary>
        /// A linear ring is closed and has at least four positions.
        /// </summary>
        public bool IsLinearRing()
        {
            return Coordinates.Count >= 4 && IsClosed();
        }
    }
}
