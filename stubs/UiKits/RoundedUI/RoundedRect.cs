// Stand-in for the RoundedUI rounded rectangle: a plain component holding its fill colour and corner
// radii (nothing is drawn).
using UnityEngine;

namespace Self_Reference_Lib.Unity.RoundedUI
{
    public class RoundedRect : MonoBehaviour
    {
        public Color fillColor = Color.white;

        /// <summary>Tint laid over the fill, as a graphic's colour.</summary>
        public Color color { get; set; } = Color.white;

        public BoxRadius CornerBoxRadius = new BoxRadius(0f);

        /// <summary>Corner radii: top left, top right, bottom left, bottom right.</summary>
        [System.Serializable]
        public struct BoxRadius
        {
            public float TopLeft;
            public float TopRight;
            public float BottomLeft;
            public float BottomRight;

            public BoxRadius(float radius) : this(radius, radius, radius, radius)
            {
            }

            public BoxRadius(float topLeft, float topRight, float bottomLeft, float bottomRight)
            {
                TopLeft = topLeft;
                TopRight = topRight;
                BottomLeft = bottomLeft;
                BottomRight = bottomRight;
            }
        }
    }
}
