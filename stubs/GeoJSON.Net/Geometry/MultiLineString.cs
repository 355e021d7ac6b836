// Stands in for GeoJSON.Net (not served by NuGet): the MultiLineString geometry.
using System.Collections.Generic;

namespace GeoJSON.Net.Geometry
{
    public class MultiLineString : MultiPartGeometry<LineString>
    {
        public MultiLineString(IEnumerable<LineString> coordinates) : base(GeoJSONObjectType.MultiLineString, coordinates)
        {
        }
    }
}
