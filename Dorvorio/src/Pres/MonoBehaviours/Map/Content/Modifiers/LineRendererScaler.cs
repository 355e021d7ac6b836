using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers
{
    /// <summary>
    /// Keeps the line on this object LineWidth screen pixels wide at every zoom.
    /// </summary>
    [RequireComponent(typeof(LineRenderer))]
    public class LineRendererScaler : ObjectSizeScaler
    {
        private LineRenderer _line;
        private float _lineWidth = 1f;

        public float LineWidth
        {
            get => _lineWidth;
            set
            {
                _lineWidth = value;
                Refresh();
            }
        }

        protected override void Apply(float orthographicSize)
        {
            if (!_line)
                _line = GetComponent<LineRenderer>();
            _line.widthMultiplier = LineWidth * WorldPerPixel(orthographicSize);
        }
    }
}
