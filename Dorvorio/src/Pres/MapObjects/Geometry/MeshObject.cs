/*
 * A map visualizer part that owns a dynamic Mesh and shows it through its MeshFilter, filling the
 * mesh whenever a different MeshData is assigned.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Dorvorio.Pres.MapObjects.Geometry
{
	[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
	public class MeshObject : MapObjectVisualizerPart
	{
		public Mesh _mesh;

		private MeshData _meshData;

		public MeshData MeshData
		{
			get => _meshData;
			set
			{
				// Assigning the same instance again is skipped, which avoids a rebuild of the
				// mesh.
				if (_meshData == value) return;
				_meshData = value;
				_meshData.AssignTo(_mesh);
			}
		}

		public void Awake()
		{
			name = "MeshObject";
			_mesh = new Mesh();
			_mesh.MarkDynamic();
			// 32-bit indices let the mesh hold more than 65535 vertices, which large polygons can
			// need.
			_mesh.indexFormat = IndexFormat.UInt32;
			GetComponent<MeshFilter>().mesh = _mesh;
		}
	}
}
