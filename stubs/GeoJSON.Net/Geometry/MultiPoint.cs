// Stands in for GeoJSON.Net (not served by NuGet): the MultiPoint geometry.
using System.Collections.Generic;

namespace GeoJSON.Net.Geometry
{
    public class MultiPoint : MultiPartGeometry<Point>
    {
        public MultiPoint(IEnumerable<Point> points) : base(GeoJSONObjectType.MultiPoint, points)
        {
        }
    }
}
