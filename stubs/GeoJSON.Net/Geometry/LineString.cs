// Stands in for GeoJSON.Net (not served by NuGet): the LineString geometry (also a polygon's ring).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    [JsonConverter(typeof(GeometryConverter))]
    public class LineString : IGeometryObject
    {
        public LineString(IEnumerable<IPosition> coordinates)
        {
            Coordinates = new ReadOnlyCollection<IPosition>(coordinates?.ToList() ?? new List<IPosition>());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.LineString;

        public ReadOnlyCollection<IPosition> Coordinates { get; }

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
