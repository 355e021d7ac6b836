// Stands in for GeoJSON.Net (not served by NuGet): what the geometries made of a list of parts share.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GeoJSON.Net.Geometry
{
    /// <summary>
    /// A geometry whose coordinates are a list of parts (positions, points, lines or polygons).
    /// </summary>
    public abstract class MultiPartGeometry<T> : IGeometryObject
    {
        protected MultiPartGeometry(GeoJSONObjectType type, IEnumerable<T> parts)
        {
            Type = type;
            Coordinates = new ReadOnlyCollection<T>(parts?.ToList() ?? new List<T>());
        }

        public GeoJSONObjectType Type { get; }

        public ReadOnlyCollection<T> Coordinates { get; }
    }
}
