/*
 * Holds the vertex, triangle, UV and normal arrays of one flat polygon mesh and copies them into a
 * Unity Mesh. The static Create overloads form one chain: geometry becomes LatLonPolygons, each
 * polygon's lat/lon points are converted by LatLonToMercatorMapbox, and PolygonGeneration turns
 * each point array into one MeshData. The getters return the stored arrays themselves, so callers
 * can see changes that NormalizeUvs makes.
 */
using System.Linq;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using GeoJSON.Net.Geometry;

namespace Dorvorio.Pres.MapObjects.Geometry
{
	public class MeshData : IPolygon3D
	{
		private readonly Vector3[] _vertices;
		private readonly int[] _triangles;
		private readonly Vector2[] _uvs;
		private readonly Vector3[] _normals;

		public int VertexCount => _vertices.Length;

		public Vector3 this[int index] => _vertices[index];

		public MeshData(Vector3[] vertices, int[] triangles, Vector2[] uvs, Vector3[] normals)
		{
			_vertices = vertices.CreateCopy();
			_triangles = triangles.CreateCopy();
			_uvs = uvs.CreateCopy();
			_normals = normals.CreateCopy();
		}

		public void AssignTo(Mesh mesh)
		{
			// Clear runs before the new arrays are set, so the old triangle indices cannot point
			// past the end of a shorter vertex array.
			mesh.Clear();
			mesh.vertices = _vertices;
			mesh.triangles = _triangles;
			mesh.uv = _uvs;
			mesh.normals = _normals;
			mesh.RecalculateBounds();
			// This recalculation runs after the normals are assigned, so the mesh ends up with
			// normals computed by Unity from the triangles.
			mesh.RecalculateNormals();
		}

		public Vector2[] GetMeshUvs()
		{
			return _uvs;
		}

		public Vector3[] GetMeshNormals()
		{
			return _normals;
		}


		/// <summary>
		/// Produces one MeshData per input polygon, in input order.
		/// </summary>
		public static MeshData[] Create(Vector2[][] polygons)
		{
			return polygons.Select(PolygonGeneration.GenerateMeshData).ToArray();
		}

		public static MeshData[] Create(IGeometryObject geometry)
		{
			return Create(LatLonPolygon.FromGeometry(geometry));
		}

		public static MeshData[] Create(LatLonPolygon[] polygons)
		{
			// Each polygon goes through LatLonToMercatorMapbox before mesh generation, so the
			// vertex positions are in the space that method returns.
			return Create(polygons.Select(x => GeoConversions.LatLonToMercatorMapbox(x.ToVector2s().ToArray())).ToArray());
		}

	    /// <summary>
	    /// Rescales the UVs in place so their bounding box spans 0 to 1 on each axis; for example,
	    /// with x values from 10 to 30, an x of 20 becomes 0.5.
	    /// </summary>
	    public void NormalizeUvs()
	    {
		    float originMinX = float.MaxValue;
		    float originMinY = float.MaxValue;
		    float originMaxX = float.MinValue;
		    float originMaxY = float.MinValue;
		    foreach (var uv in _uvs)
		    {
			    originMinX = Mathf.Min(originMinX, uv.x);
			    originMinY = Mathf.Min(originMinY, uv.y);
			    originMaxX = Mathf.Max(originMaxX, uv.x);
			    originMaxY = Mathf.Max(originMaxY, uv.y);
		    }

		    var width = originMaxX - originMinX;
		    var height = originMaxY - originMinY;

		    for (int i = 0; i < _uvs.Length; i++)
		    {
			    _uvs[i] = new Vector2((_uvs[i].x - originMinX) / width, (_uvs[i].y - originMinY) / height);
		    }
	    }

		public static bool Intersects(MeshData[] polygons, Vector2 position)
		{
			// True when at least one of the polygons reports the position as inside it; false for
			// an empty array.
			return polygons.Any(x => x.Intersects2D(position));
		}
		public Vector3[] GetVertices() { return _vertices; }
		public int[] GetTriangles() { return _triangles; }
		public Vector2[] GetUvs() { return _uvs; }
		public Vector3[] GetNormals() { return _normals; }
    }
}
