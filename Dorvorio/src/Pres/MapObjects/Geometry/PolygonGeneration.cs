/*
 * Turns a 2D outline into a flat MeshData in the x-z plane. Points first pass through duplicate
 * removal and, above 1000 points, Douglas-Peucker reduction. The triangulator then triangulates
 * them, and each vertex gets an in-plane normal that bisects the corner. The reduced 2D points
 * also serve as UVs without change.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.Geometry
{
	public static class PolygonGeneration
	{
		
		public static MeshData GenerateMeshData(IEnumerable<Vector2> points)
		{
			// The input needs at least one point, because MergePoints reads points[0].
			var vector2Points = TryReducePointCount(points.ToArray());
			var vertices3 = vector2Points.Select(ToVertex).ToArray();

			var triangleIndices = new Triangulator(vector2Points).Triangulate();

			// UVs are the raw 2D coordinates, not a 0 to 1 range; MeshData.NormalizeUvs can
			// rescale them later.
			var uvs = vector2Points;
			var normals = GenerateNormals(vertices3);
			return new MeshData(vertices3, triangleIndices, uvs, normals);
		}

		private static Vector3 ToVertex(Vector2 point)
		{
			// The 2D y coordinate becomes z, so the polygon lies flat at height 0.
			return new Vector3(point.x, 0, point.y);
		}

		public static Vector2[] TryReducePointCount(Vector2[] points)
		{
			const int maxCount = 1000;
			const double epsilon = 0.01;
			var preprocessedPoints = RemovedDuplicatePoints(points);

			// Outlines of up to 1000 points keep every distinct point; longer ones are simplified
			// with tolerance 0.01.
			return
				preprocessedPoints.Length <= maxCount
					? preprocessedPoints
					: preprocessedPoints.DouglasPeuckerReduction(epsilon);
		}

		private static Vector2[] RemovedDuplicatePoints(Vector2[] points)
		{
			var mergedPoints = MergePoints(points);
			RemoveLastPointIfSameAsFirst(mergedPoints);
			return mergedPoints.ToArray();
		}

		private static List<Vector2> MergePoints(Vector2[] points)
		{
			// Seeding the list with points[0] means the loop's first element matches it and is
			// skipped; only consecutive repeats are dropped, so (A, A, B, A) becomes (A, B, A).
			var mergedPoints = new List<Vector2>(points.Length) {points[0]};
			foreach (var val in points)
			{
				if(mergedPoints.Last() != val)
					mergedPoints.Add(val);
			}

			return mergedPoints;
		}

		private static void RemoveLastPointIfSameAsFirst(List<Vector2> points)
		{
			const int firstIndex = 0;
			int lastIndex = points.Count - 1;
			// A closing point equal to the first is removed, so the ring is implicit; (A, B, C, A)
			// becomes (A, B, C).
			if (points[firstIndex] == points[lastIndex])
				points.RemoveAt(lastIndex);
		}

		private static Vector3[] GenerateNormals(Vector3[] vertices)
		{
			var isCounterClockwise = 0f;
			var normals = new Vector3[vertices.Length];
			for (var i = 0; i < vertices.Length; i++)
			{
				var preIndex = (i + vertices.Length - 1) % vertices.Length;
				var postIndex = (i + 1) % vertices.Length;
				var prevV = vertices[preIndex];
				var nextV = vertices[postIndex];
				var curV = vertices[i];

				var dirToPrev = (prevV - curV).normalized;
				var dirToNext = (nextV - curV).normalized;

				// For straight runs, where the two neighbours point in opposite directions, the
				// bisector is zero, so a perpendicular to the edge is used instead.
				var normal = dirToPrev == -dirToNext ? Vector3.Cross(dirToNext, Vector3.up) : (dirToPrev + dirToNext).normalized;
				var orientation = Vector3.Cross((nextV-prevV).normalized, Vector3.up);
				// Flips the normal so it lies on the same side as the perpendicular of
				// prev-to-next. At corner (0,0) of square (0,0),(1,0),(1,1),(0,1), the normal
				// (0.707, 0, 0.707) is kept.
				normal *= Mathf.Sign(Vector3.Dot(normal, orientation));

				normals[i] = normal;
				// Adds up the signed area terms of the ring; for the square above the only nonzero
				// term is (0-1)*(1+1) = -2.
				isCounterClockwise += (nextV.x-curV.x) * (nextV.z+curV.z);
			}

			// A negative sum flips every normal, so the square's corner normal becomes (-0.707, 0,
			// -0.707) and points away from the shape.
			if(isCounterClockwise<0)
				Invert(normals);

			return normals;
		}
		private static void Invert(Vector3[] normals){
			for(int i=0;i<normals.Length;i++)
				normals[i]=-normals[i];
		}
	}
}
