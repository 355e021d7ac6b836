/*
 * Holds a Unity Vector2 as two public float fields for JSON storage and rebuilds it with
 * ToNiceObject.
 */
using UnityEngine;

namespace Dorvorio.IO.Serialization
{
    public class Vector2Json : ISerializable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2 ToNiceObject()
        {
            return new Vector2(X, Y);
        }

        public Vector2Json(Vector2 source)
        {
            X = source.x;
            Y = source.y;
        }
    }
}
