using System;
using Dorvorio.Core.Util;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Swizzles and small checks on Unity vectors. The map lies in the x-z plane, so map points
    /// go to Vector3 through x and z.
    /// </summary>
    public static class VectorExtensions
    {
        public static Vector3 SetY(this Vector3 vector, float y)
        {
            return new Vector3(vector.x, y, vector.z);
        }

        public static Vector2 ToVector2xy(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }

        public static Vector3 ToVector3x0y(this Vector2 vector)
        {
            return new Vector3(vector.x, 0f, vector.y);
        }

        /// <summary>
        /// A screen or canvas point as a Vector3 on the z = 0 plane.
        /// </summary>
        public static Vector3 ToVector3xy0(this Vector2 vector)
        {
            return new Vector3(vector.x, vector.y, 0f);
        }

        /// <summary>
        /// The vector with y and z swapped.
        /// </summary>
        public static Vector3 ToVector3xzy(this Vector3 vector)
        {
            return new Vector3(vector.x, vector.z, vector.y);
        }

        /// <summary>
        /// The component along the axis: x for horizontal, y for vertical.
        /// </summary>
        public static float FromAxis(this Vector2 vector, AlignmentAxis axis)
        {
            return axis == AlignmentAxis.Horizontal ? vector.x : vector.y;
        }

        public static float FromAxis(this Vector3 vector, AlignmentAxis axis)
        {
            return axis == AlignmentAxis.Horizontal ? vector.x : vector.y;
        }

        /// <summary>
        /// True when every component differs by at most tolerance.
        /// </summary>
        public static bool EqualsApprox(this Vector3 a, Vector3 b, float tolerance)
        {
            return Math.Abs(a.x - b.x) <= tolerance && Math.Abs(a.y - b.y) <= tolerance && Math.Abs(a.z - b.z) <= tolerance;
        }

        public static bool HasAnyNaNValue(this Vector3 vector)
        {
            return float.IsNaN(vector.x) || float.IsNaN(vector.y) || float.IsNaN(vector.z);
        }

        /// <summary>
        /// The point halfway between a and b.
        /// </summary>
        public static Vector2 Center(Vector2 a, Vector2 b)
        {
            return (a + b) / 2f;
        }

        /// <summary>
        /// Component-wise product.
        /// </summary>
        public static Vector3 ScaledTo(this Vector3 vector, Vector3 scale)
        {
            return new Vector3(vector.x * scale.x, vector.y * scale.y, vector.z * scale.z);
        }
    }
}
