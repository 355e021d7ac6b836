/*
 * Holds a Unity Vector3 as three public float fields for JSON storage, with helpers that convert
 * whole point arrays in either direction.
 */
using UnityEngine;

namespace Dorvorio.IO.Serialization
{
    public class Vector3Json : ISerializable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3 ToNiceObject()
        {
            return new Vector3(X, Y, Z);
        }

        public Vector3Json(Vector3 source)
        {
            X = source.x;
            Y = source.y;
            Z = source.z;
        }

        /// <summary>
        /// The result has the same length and order as the input; a null array throws when its
        /// Length is read.
        /// </summary>
        public static Vector3Json[] ToVector3JsonArray(Vector3[] list)
        {
            var jsonPoints = new Vector3Json[list.Length];
            for (var i = 0; i < list.Length; i++)
            {
                jsonPoints[i] = new Vector3Json(list[i]);
            }

            return jsonPoints;
        }

        /// <summary>
        /// Reverses ToVector3JsonArray element by element, keeping length and order.
        /// </summary>
        public static Vector3[] ToVector3Array(Vector3Json[] list)
        {
            var jsonPoints = new Vector3[list.Length];
            for (var i = 0; i < list.Length; i++)
            {
                jsonPoints[i] = list[i].ToNiceObject();
            }

            return jsonPoints;
        }
    }
}
