using System.Collections.Generic;
using GeoJSON.Net.Geometry;

namespace Dorvorio.Shared.Models.GeoJson.Models
{
    /// <summary>
    /// Base class for an object that has a multi polygon geometry as GeoJson
    /// </summary>
    public abstract class MultiPolygonObject : IMultiPolygonObject
    {
        private readonly MultiPolygon _multiPolygon;

        protected MultiPolygonObject(MultiPolygon poly)
        {
            _multiPolygon = poly;
        }

        /// <summary>
        /// Each part, a list of [longitude, latitude] pairs, becomes one polygon.
        /// </summary>
        protected MultiPolygonObject(IList<double[][]> points) : this(GeoJsonParsingUtils.ParseMultiPolygon(points))
        {
        }

        /// <summary>
        /// Retrieve the geometry of the object
        /// </summary>
        public MultiPolygon GetMultiPolygon()
        {
            return _multiPolygon;
        }
    }
}
