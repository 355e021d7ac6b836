// Stands in for GeoJSON.Net (not served by NuGet): the GeometryCollection geometry.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GeoJSON.Net.Geometry
{
    public class GeometryCollection : IGeometryObject
    {
        public GeometryCollection(IEnumerable<IGeometryObject> geometries)
        {
            // A null list gives an empty collection in this stub, where GeoJSON.Net throws.
            Geometries = new ReadOnlyCollection<IGeometryObject>(geometries?.ToList() ?? new List<IGeometryObject>());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.GeometryCollection;

        public ReadOnlyCollection<IGeometryObject> Geometries { get; }
    }
}
