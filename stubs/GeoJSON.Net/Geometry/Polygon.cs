// Stands in for GeoJSON.Net (not served by NuGet): the Polygon geometry (outer ring first, then holes).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    [JsonConverter(typeof(GeometryConverter))]
    public class Polygon : IGeometryObject
    {
        /// <summary>
        /// Every ring must be a linear ring (closed, at least four positions), else ArgumentException.
        /// </summary>
        public Polygon(IEnumerable<LineString> coordinates)
        {
            Coordinates = new ReadOnlyCollection<LineString>(coordinates?.ToList() ?? new List<LineString>());
            if (Coordinates.Any(ring => !ring.IsLinearRing()))
            {
                throw new ArgumentException("Every ring of a Polygon must be closed and hold at least four positions.");
            }
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.Polygon;

        public ReadOnlyCollection<LineString> Coordinates { get; }
    }
}
