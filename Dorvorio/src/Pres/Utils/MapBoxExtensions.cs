using System;
using System.Collections.Generic;
using System.Linq;
using Mapbox.Utils;

namespace Dorvorio.Pres.Utils
{
    public static class MapBoxExtensions
    {
        /// <summary>
        /// The largest area the Web Mercator map can show: latitudes to ±85 and longitudes to ±180.
        /// </summary>
        public static GeoBounds AbsGeoBounds { get; } = new GeoBounds(85, -180, -85, 180);

        /// <summary>
        /// Swaps x and y, turning (longitude, latitude) into (latitude, longitude) and back.
        /// </summary>
        public static Vector2d Reverse(this Vector2d v) => new Vector2d(v.y, v.x);

        /// <summary>
        /// The mean of the points; an empty list gives (0, 0).
        /// </summary>
        public static Vector2d Centroid(this IList<Vector2d> points)
        {
            if (points.Count == 0)
                return Vector2d.zero;

            return new Vector2d(points.Average(p => p.x), points.Average(p => p.y));
        }

        /// <summary>
        /// The same bounds with SouthWest holding the smallest and NorthEast the largest x and y.
        /// </summary>
        public static Vector2dBounds Sorted(this Vector2dBounds bounds)
        {
            var a = bounds.SouthWest;
            var b = bounds.NorthEast;
            return new Vector2dBounds(
                new Vector2d(Math.Min(a.x, b.x), Math.Min(a.y, b.y)),
                new Vector2d(Math.Max(a.x, b.x), Math.Max(a.y, b.y)));
        }
    }
}
