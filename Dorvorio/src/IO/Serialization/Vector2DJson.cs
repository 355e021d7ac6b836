/*
 * Holds a Mapbox Vector2d as two public double fields for JSON storage; ToNiceObject rebuilds the
 * vector from them.
 */
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.IO.Serialization
{
    public class Vector2DJson : ISerializable<Vector2d>
    {
        public double X;
        public double Y;

        public Vector2d ToNiceObject()
        {
            return new Vector2d(X, Y);
        }

        public Vector2DJson(Vector2d source)
        {
            X = source.x;
            Y = source.y;
        }
    }
}
