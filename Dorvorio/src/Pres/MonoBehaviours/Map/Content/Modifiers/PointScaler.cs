using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers
{
    /// <summary>
    /// Scales a map point with zoom: the orthographic size divided by the multiplier, kept inside
    /// the size range, so a larger multiplier draws a smaller point.
    /// </summary>
    public class PointScaler : ObjectSizeScaler
    {
        private FloatRange _sizeRange = new FloatRange(0.001f, 10f);

        public void Init(float sizeMultiplier, FloatRange sizeRange)
        {
            _sizeMultiplier = sizeMultiplier;
            _sizeRange = sizeRange;
        }

        protected override void Apply(float orthographicSize)
        {
            transform.localScale = UnityEngine.Vector3.one * _sizeRange.Clamp(orthographicSize / _sizeMultiplier);
        }
    }
}
