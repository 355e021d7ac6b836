/*
 * Stores a polygon's 3D vertices and projects them onto the x-z plane as 2D points.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.Geometry
{
	public class UtmPolygon
	{
		private readonly Vector3[] _vertices;
		public IEnumerable<Vector3> Vertices => _vertices;

		public UtmPolygon(IEnumerable<Vector3> vertices)
		{
			_vertices = vertices.ToArray();
		}

		public Rect GetBoundingBox()
		{
			return RectExtensions.CreateFrom(ToVector2s());
		}

		public IEnumerable<Vector2> ToVector2s()
		{
			// The height is dropped: (3, 7, 5) becomes (3, 5).
			return Vertices.Select(x => new Vector2(x.x, x.z));
		}
	}
}
