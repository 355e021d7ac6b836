/*
 * Plain data for one sub-tube: name, path points, colour, radius.
 */
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.Geometry
{
	public class SubTubeModel
	{
		public string Name;
		public Vector3[] Points;
		public Color Color;
		public float Radius = 0.03f;
	}
}
