// Stands in for GeoJSON.Net (not served by NuGet): the Polygon geometry (outer ring first, then holes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GeoJSON.Net.Geometry
{
    public class Polygon : MultiPartGeometry<LineString>
    {
        /// <summary>
        /// Every ring must be a linear ring (closed, at least four positions), else ArgumentException.
        /// </summary>
        public Polygon(IEnumerable<LineString> coordinates) : base(GeoJSONObjectType.Polygon, coordinates)
        {
            if (Coordinates.Any(ring => !ring.IsLinearRing()))
            {
                throw new ArgumentException("Every ring of a Polygon must be closed and hold at least four positions.");
            }
        }
    }
}
