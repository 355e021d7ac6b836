// Stand-in for PrimitiveUI: a UI graphic that lines, paths, rectangles and circles are drawn on; nothing is
// rendered or kept.
using UnityEngine;
using UnityEngine.UI;

namespace PrimitiveUI
{
    public enum StrokeScaleMode
    {
        /// <summary>Thickness scales with the canvas.</summary>
        Relative,
        /// <summary>Thickness in pixels whatever the canvas size.</summary>
        Absolute
    }

    public class StrokeStyle
    {
        public Color color;

        public StrokeStyle(Color color, float thickness, StrokeScaleMode scaleMode = StrokeScaleMode.Relative)
        {
            this.color = color;
        }
    }

    public class PrimitiveCanvas : MaskableGraphic
    {
        public void Clear()
        {
        }

        public void DrawLine(Vector2 from, Vector2 to, StrokeStyle stroke)
        {
        }

        public void DrawPath(Vector2[] points, StrokeStyle stroke)
        {
        }

        public void DrawRectangle(float x, float y, float width, float height, Color fillColor)
        {
        }

        public void DrawCircle(Vector2 center, float radius, Color fillColor)
        {
        }
    }

    public static class PrimitiveCanvasExtensions
    {
        /// <summary>A new PrimitiveCanvas on a child of the rect, to draw over it.</summary>
        public static PrimitiveCanvas GetPrimitiveCanvas(this RectTransform rectTransform)
        {
            var canvasObject = new GameObject("PrimitiveCanvas", typeof(RectTransform));
            canvasObject.transform.SetParent(rectTransform, false);
            return canvasObject.AddComponent<PrimitiveCanvas>();
        }
    }
}
