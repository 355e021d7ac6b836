/*
 * Builds a triangle mesh from a 3D point cloud. The points are projected onto the XY plane by
 * dropping z and triangulated with TriangleNet. Triangles with overly long edges are then dropped,
 * and each remaining triangle's vertices are mapped back to the original 3D points, giving a flat
 * array with three entries per triangle.
 */
using System.Collections.Generic;
using System.Linq;
using TriangleNet;
using TriangleNet.Data;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
	public static class PointCloudTriangulator
	{
		public static Vector3[] Triangulate(Vector3[] points3D)
		{
			var allTriangles = Triangulate(points3D.Select(ProjectTo2D));
			var filteredTriangles = FilterOutBadTriangles(allTriangles, points3D);
			return GroupOriginalPointsByTriangles(points3D, filteredTriangles).ToArray();
		}

		private static Vector2 ProjectTo2D(Vector3 original)
		{
			return new Vector2(original.x, original.y);
		}

		private static IEnumerable<Triangle> Triangulate(IEnumerable<Vector2> points2D)
		{
			var mesh = new TriangleNet.Mesh();
			mesh.Triangulate(points2D);
			return mesh.triangles.Values;
		}

		private static IEnumerable<Triangle> FilterOutBadTriangles(IEnumerable<Triangle> allTriangles, Vector3[] points3D)
		{
			var maxEdgeLength = MaxTriangleEdgeLength(points3D);
			return allTriangles.Where(triangle => triangle.HasEdgesShorterThan(maxEdgeLength));
		}

		/// <summary>
		/// Very rough approximation of max triangle size via square root Pythagoras theorem * 1.1.
		/// It is assumed, that all points are in a square shape.
		/// </summary>
		private static float MaxTriangleEdgeLength(Vector3[] points)
		{
			// Needs at least two points, and treats the first two as grid neighbours: a spacing of
			// 1 gives sqrt(2) * 1.1 ≈ 1.556, just above one cell's diagonal.
			var dist = Vector3.Distance(points[0], points[1]);
			return Mathf.Sqrt(dist * dist + dist * dist) * 1.1f;
		}

		private static IEnumerable<Vector3> GroupOriginalPointsByTriangles(Vector3[] points3D, IEnumerable<Triangle> triangles)
		{
			// Keys are the projected XY values, so two points sharing x and y make ToDictionary
			// throw. The lookup below only finds a vertex whose coordinates equal a key exactly.
			var points3DWithProjectedPoints2D = points3D.ToDictionary(ProjectTo2D);
			return triangles
				.SelectMany(triangle => triangle.Vertices())
				.Select(vertex => points3DWithProjectedPoints2D[vertex.ToVector2()]);
		}
	}
}
