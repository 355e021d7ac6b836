using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    public static class Polygon3DExtensions
    {
        /// <summary>
        /// Whether a map position (x, z) lies inside the polygon's outline on the ground plane
        /// (even-odd rule).
        /// </summary>
        public static bool Intersects2D(this IPolygon3D polygon, Vector2 position)
        {
            var inside = false;
            for (int i = 0, j = polygon.VertexCount - 1; i < polygon.VertexCount; j = i++)
            {
                var a = polygon[i];
                var b = polygon[j];
                if ((a.z > position.y) != (b.z > position.y) &&
                    position.x < (b.x - a.x) * (position.y - a.z) / (b.z - a.z) + a.x)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }
}
