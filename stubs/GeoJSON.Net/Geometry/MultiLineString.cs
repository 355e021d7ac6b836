// Stands in for GeoJSON.Net (not served by NuGet): the MultiLineString geometry.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    [JsonConverter(typeof(GeometryConverter))]
    public class MultiLineString : IGeometryObject
    {
        public MultiLineString(IEnumerable<LineString> coordinates)
        {
            Coordinates = new ReadOnlyCollection<LineString>(coordinates?.ToList() ?? new List<LineString>());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.MultiLineString;

        public ReadOnlyCollection<LineString> Coordinates { get; }
    }
}
