using System.Linq;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    /// <summary>
    /// One outline of a map object drawn with a line renderer; the width is a layer's line
    /// thickness.
    /// </summary>
    [RequireComponent(typeof(LineRenderer))]
    public class LineObject : MapObjectVisualizerPart
    {
        /// <summary>
        /// The line thicknesses a layer can be set to.
        /// </summary>
        public static readonly FloatRange WidthRange = new FloatRange(1f, 10f);

        private LineRenderer _lineRenderer;
        private LineRenderer LineRenderer => _lineRenderer ? _lineRenderer : (_lineRenderer = gameObject.EnsureComponent<LineRenderer>());

        public float Width
        {
            get => LineRenderer.widthMultiplier;
            set => LineRenderer.widthMultiplier = value;
        }

        public void Init(float width, bool loop)
        {
            name = "LineObject";
            LineRenderer.useWorldSpace = false;
            LineRenderer.loop = loop;
            Width = width;
        }

        public void SetPoints(Line line)
        {
            LineRenderer.SetPoints(line.ToArray());
        }
    }
}
