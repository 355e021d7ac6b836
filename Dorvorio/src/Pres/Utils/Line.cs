using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MapObjects.Geometry;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// One outline of a map object as world points on the map (x, 0, z), in drawing order.
    /// </summary>
    public class Line : IEnumerable<Vector3>
    {
        private readonly Vector3[] _points;

        public Line(IEnumerable<Vector3> points)
        {
            _points = points.ToArray();
        }

        /// <summary>
        /// One line per polygon ring, projected onto the map.
        /// </summary>
        public static Line[] Create(LatLonPolygon[] polygons)
        {
            return polygons
                .Select(p => new Line(GeoConversions.LatLonToMercatorMapbox(p.ToVector2s().ToArray()).Select(v => new Vector3(v.x, 0, v.y))))
                .ToArray();
        }

        public static bool Intersects(Line[] lines, Vector2 worldPosition, float distance)
        {
            return lines.Any(l => l.Intersects(worldPosition, distance));
        }

        /// <summary>
        /// True when a segment passes within distance of the map position (x, z).
        /// </summary>
        public bool Intersects(Vector2 worldPosition, float distance)
        {
            for (var i = 1; i < _points.Length; i++)
            {
                var a = new Vector2(_points[i - 1].x, _points[i - 1].z);
                var b = new Vector2(_points[i].x, _points[i].z);
                if (DistanceToSegment(worldPosition, a, b) <= distance)
                    return true;
            }

            return false;
        }

        private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            var lengthSquared = ab.sqrMagnitude;
            var t = lengthSquared == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / lengthSquared);
            return Vector2.Distance(p, a + ab * t);
        }

        public IEnumerator<Vector3> GetEnumerator() => ((IEnumerable<Vector3>)_points).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
