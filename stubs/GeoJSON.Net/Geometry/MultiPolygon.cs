// Stands in for GeoJSON.Net (not served by NuGet): the MultiPolygon geometry.
using System.Collections.Generic;

namespace GeoJSON.Net.Geometry
{
    public class MultiPolygon : MultiPartGeometry<Polygon>
    {
        public MultiPolygon(IEnumerable<Polygon> polygons) : base(GeoJSONObjectType.MultiPolygon, polygons)
        {
        }
    }
}
