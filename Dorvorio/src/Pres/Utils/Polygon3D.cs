using UnityEngine;
using Dorvorio.Pres.Utils.Collections;

namespace Dorvorio.Pres.Utils
{
    /// Note: Not intended to be modified. Use this to give polygon points to world space polygon data.
    public class Polygon3D : TypedEnumerable<Vector3>, IPolygon3D
    {
        private readonly Vector3[] _points;

        public int VertexCount => _points.Length;

        /// <summary>
        /// The array is kept by reference, not copied, so later writes by the caller show through.
        /// </summary>
        public Polygon3D(Vector3[] points) : base(points)
        {
            _points = points;
        }

        public Vector3 this[int index] => _points[index];
    }
}
