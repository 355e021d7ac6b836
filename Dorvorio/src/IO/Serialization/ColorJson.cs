/*
 * Public R, G, B and A fields mirror a Color's channels so it can be stored as JSON. ToNiceObject
 * rebuilds the Color with the same values, unclamped.
 */
using UnityEngine;

namespace Dorvorio.IO.Serialization
{
    /// <summary>
    /// JSON form of a Unity Color.
    /// </summary>
    public class ColorJson : ISerializable<Color>
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public ColorJson()
        {
        }

        public ColorJson(Color source)
        {
            R = source.r;
            G = source.g;
            B = source.b;
            A = source.a;
        }

        public Color ToNiceObject()
        {
            return new Color(R, G, B, A);
        }
    }
}
