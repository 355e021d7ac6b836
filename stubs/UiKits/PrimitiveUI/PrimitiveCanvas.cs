// Stand-in for PrimitiveUI: a UI graphic that keeps the lines, paths, rectangles and circles drawn on
// it (in 0..1 coordinates of its rect) until cleared; nothing is rendered.
using System.Collections.Generic;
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
        public float thickness;
        public StrokeScaleMode scaleMode;

        public StrokeStyle(Color color, float thickness, StrokeScaleMode scaleMode = StrokeScaleMode.Relative)
        {
            this.color = color;
            this.thickness = thickness;
            this.scaleMode = scaleMode;
        }
    }

    /// <summary>One drawn shape: its points, fill colour (filled shapes) or stroke (lines and paths).</summary>
    public class Primitive
    {
        public Vector2[] Points;
        public float Radius;
        public Color? Fill;
        public StrokeStyle Stroke;
    }

    public class PrimitiveCanvas : MaskableGraphic
    {
        private readonly List<Primitive> _primitives = new List<Primitive>();

        /// <summary>What is drawn now, in drawing order.</summary>
        public IReadOnlyList<Primitive> Primitives => _primitives;

        public void Clear() => _primitives.Clear();

        public void DrawLine(Vector2 from, Vector2 to, StrokeStyle stroke)
            => _primitives.Add(new Primitive { Points = new[] { from, to }, Stroke = stroke });

        public void DrawPath(Vector2[] points, StrokeStyle stroke)
            => _primitives.Add(new Primitive { Points = (Vector2[])points.Clone(), Stroke = stroke });

        public void DrawRectangle(float x, float y, float width, float height, Color fillColor)
            => _primitives.Add(new Primitive
            {
                Points = new[] { new Vector2(x, y), new Vector2(x + width, y + height) },
                Fill = fillColor
            });

        public void DrawCircle(Vector2 center, float radius, Color fillColor)
            => _primitives.Add(new Primitive { Points = new[] { center }, Radius = radius, Fill = fillColor });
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
