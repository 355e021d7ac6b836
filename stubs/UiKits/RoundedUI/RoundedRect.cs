// Stand-in for the RoundedUI rounded rectangle: a plain component holding its fill colour; corner radii are
// taken and dropped (nothing is drawn).
using UnityEngine;

namespace Self_Reference_Lib.Unity.RoundedUI
{
    public class RoundedRect : MonoBehaviour
    {
        public Color fillColor = Color.white;

        /// <summary>Tint laid over the fill, as a graphic's colour.</summary>
        public Color color { get; set; } = Color.white;

        public BoxRadius CornerBoxRadius = new BoxRadius(0f);

        /// <summary>Corner radii: top left, top right, bottom left, bottom right (nothing is drawn with them).</summary>
        [System.Serializable]
        public struct BoxRadius
        {
            public BoxRadius(float radius)
            {
            }

            public BoxRadius(float topLeft, float topRight, float bottomLeft, float bottomRight)
            {
            }
        }
    }
}
