// Stands in for GeoJSON.Net (not served by NuGet): the MultiPoint geometry.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    [JsonConverter(typeof(GeometryConverter))]
    public class MultiPoint : IGeometryObject
    {
        public MultiPoint(IEnumerable<Point> points)
        {
            Coordinates = new ReadOnlyCollection<Point>(points?.ToList() ?? new List<Point>());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.MultiPoint;

        public ReadOnlyCollection<Point> Coordinates { get; }
    }
}
