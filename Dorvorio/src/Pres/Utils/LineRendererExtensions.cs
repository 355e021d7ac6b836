using System.Linq;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    public static class LineRendererExtensions
    {
        /// <summary>
        /// Colours the whole line: both ends, and the material when it has one.
        /// </summary>
        public static void SetColor(this LineRenderer line, Color color)
        {
            line.startColor = color;
            line.endColor = color;
            if (line.material != null)
                line.material.color = color;
        }

        public static void SetPoints(this LineRenderer line, Vector3[] points)
        {
            line.positionCount = points.Length;
            line.SetPositions(points);
        }

        /// <summary>
        /// Map points (x, z) laid on the ground plane at y = 0.
        /// </summary>
        public static void SetPoints(this LineRenderer line, Vector2[] points)
        {
            line.SetPoints(points.Select(p => new Vector3(p.x, 0, p.y)).ToArray());
        }
    }
}
