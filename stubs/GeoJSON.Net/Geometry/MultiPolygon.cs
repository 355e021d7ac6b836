// Stands in for GeoJSON.Net (not served by NuGet): the MultiPolygon geometry.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    [JsonConverter(typeof(GeometryConverter))]
    public class MultiPolygon : IGeometryObject
    {
        public MultiPolygon(IEnumerable<Polygon> polygons)
        {
            Coordinates = new ReadOnlyCollection<Polygon>(polygons?.ToList() ?? new List<Polygon>());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.MultiPolygon;

        public ReadOnlyCollection<Polygon> Coordinates { get; }
    }
}
