using Mapbox.Utils;

namespace Dorvorio.Pres.Utils
{
	public static class Vector2dBoundsExtensions
	{
		/// <summary>
		/// Check if a fully contains b.
		/// </summary>
		public static bool Intersect(this Vector2dBounds a, Vector2dBounds b)
		{
			// Containment test; touching edges count as contained, and swapping a and b changes
			// the result.
			return a.SouthWest.x <= b.SouthWest.x && a.NorthEast.x >= b.NorthEast.x && a.SouthWest.y <= b.SouthWest.y && a.NorthEast.y >= b.NorthEast.y;
		}
	}
}
