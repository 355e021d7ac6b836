/*
 * Extension helpers for axis-aligned rectangles. They cover edge-inclusive containment tests and
 * bounding Rects over Rects, 2D points, or the X and Z of 3D points. They also build a Rect or
 * Mapbox RectD from two corners or from Unity Bounds. The bounding helpers shrink infinite
 * extremes and fall back to Rect.zero when nothing was seen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
	public static class RectExtensions
	{
		public static bool ContainsInclusive(this Rect rect, Vector2 point)
		{
			// A point lying exactly on an edge or corner counts as inside.
			return point.x >= rect.xMin && point.x <= rect.xMax && point.y >= rect.yMin && point.y <= rect.yMax;
		}

		public static bool ContainsInclusive(this Rect a, Rect b)
		{
			return a.xMin <= b.xMin && a.xMax >= b.xMax && a.yMin <= b.yMin && a.yMax >= b.yMax;
		}

		public static Rect Combine(this IEnumerable<Rect> rects) {
			var minX = float.PositiveInfinity;
			var maxX = float.NegativeInfinity;
			var minY = float.PositiveInfinity;
			var maxY = float.NegativeInfinity;

			foreach (var rect in rects) {
				minX = Mathf.Min(minX, rect.xMin);
				maxX = Mathf.Max(maxX, rect.xMax);
				minY = Mathf.Min(minY, rect.yMin);
				maxY = Mathf.Max(maxY, rect.yMax);
			}

			// minX is still positive infinity only for an empty sequence, which returns Rect.zero
			// rather than an infinite rect.
			return float.IsPositiveInfinity(minX) ? Rect.zero : Rect.MinMaxRect(minX, minY, maxX, maxY);
		}
			
		public static Rect CreateFrom(this Vector2 point)
		{
			// With a single point every min and max equals it, so (3,4) yields a zero-size Rect at
			// x 3, y 4.
			var minX = float.PositiveInfinity;
			var maxX = float.NegativeInfinity;
			var minY = float.PositiveInfinity;
			var maxY = float.NegativeInfinity;

			minX = Mathf.Min(minX, point.x);
			maxX = Mathf.Max(maxX, point.x);
			minY = Mathf.Min(minY, point.y);
			maxY = Mathf.Max(maxY, point.y);

			return float.IsPositiveInfinity(minX) ? Rect.zero : Rect.MinMaxRect(minX, minY, maxX, maxY);
		}
		
		public static Rect CreateFrom(this IEnumerable<Vector2> points)
		{
			var minX = float.PositiveInfinity;
			var maxX = float.NegativeInfinity;
			var minY = float.PositiveInfinity;
			var maxY = float.NegativeInfinity;

			foreach (var point in points)
			{
				minX = Mathf.Min(minX, point.x);
				maxX = Mathf.Max(maxX, point.x);
				minY = Mathf.Min(minY, point.y);
				maxY = Mathf.Max(maxY, point.y);
			}

			return float.IsPositiveInfinity(minX) ? Rect.zero : Rect.MinMaxRect(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Each point's Y is ignored and Z becomes the Rect's y axis. For example, (1,5,2) and
		/// (3,9,6) give a Rect from (1,2) to (3,6).
		/// </summary>
		public static Rect CreateFrom(this IEnumerable<Vector3> points)
		{
			var minX = float.PositiveInfinity;
			var maxX = float.NegativeInfinity;
			var minZ = float.PositiveInfinity;
			var maxZ = float.NegativeInfinity;

			foreach (var point in points)
			{
				minX = Mathf.Min(minX, point.x);
				maxX = Mathf.Max(maxX, point.x);
				minZ = Mathf.Min(minZ, point.z);
				maxZ = Mathf.Max(maxZ, point.z);
			}

			return float.IsPositiveInfinity(minX) ? Rect.zero : Rect.MinMaxRect(minX, minZ, maxX, maxZ);
		}

		public static Rect CreateWithTransformation(IEnumerable<Vector3> points, string geodeticDatum, int utmZone, PointTransformations.IPointTransformation transformation)
		{
			// The points are copied to an array, transformed with the given datum and zone, and
			// then bounded on the X and Z of the results.
			return CreateFrom(transformation.Transform(points.ToArray(), geodeticDatum, utmZone));
		}

		public static Rect Create(Vector2 topLeft, Vector2 bottomRight)
		{
			// Height is topLeft.y minus bottomRight.y, positive when the top corner has the larger
			// y. The Rect is positioned at topLeft.
			var width = bottomRight.x - topLeft.x;
			var height = topLeft.y - bottomRight.y;
			return new Rect(topLeft, new Vector2(width, height));
		}

		public static Rect ToRectXY(this Bounds bounds)
		{
			// The Rect's y is bounds.max.y, matching Create's placement at the top corner; the
			// size is the full X and Y extent.
			return new Rect(bounds.min.x, bounds.max.y, bounds.max.x - bounds.min.x, bounds.max.y - bounds.min.y);
		}

		public static Rect ToRectXZ(this Bounds bounds)
		{
			// Same layout as ToRectXY, with Z in place of Y.
			return new Rect(bounds.min.x, bounds.max.z, bounds.max.x - bounds.min.x, bounds.max.z - bounds.min.z);
		}

		public static Mapbox.Utils.RectD Create(Mapbox.Utils.Vector2d topLeft, Mapbox.Utils.Vector2d bottomRight)
		{
			var width = bottomRight.x - topLeft.x;
			var height = topLeft.y - bottomRight.y;
			return new Mapbox.Utils.RectD(topLeft, new Mapbox.Utils.Vector2d(width, height));
		}

		/// <summary>
		/// Check if a fully contains b.
		/// </summary>
		public static bool Intersect(this Mapbox.Utils.RectD a, Mapbox.Utils.RectD b)
		{
			// Equal edges count as contained, so any rectangle contains itself.
			return a.Min.x <= b.Min.x && a.Max.x >= b.Max.x && a.Min.y <= b.Min.y && a.Max.y >= b.Max.y;
		}
	}
}
