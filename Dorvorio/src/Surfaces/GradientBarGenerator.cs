using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// Fills the bar's image, bottom to top, with the part of the gradient from lowerValue to
    /// upperValue when it is enabled.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class GradientBarGenerator : MonoBehaviour
    {
        private const int Steps = 32;

        public Gradient gradient;
        public float lowerValue;
        public float upperValue = 1f;

        private void OnEnable()
        {
            if (gradient == null) return;

            var texture = new Texture2D(1, Steps);
            for (var i = 0; i < Steps; i++)
                texture.SetPixel(0, i, gradient.Evaluate(Mathf.Lerp(lowerValue, upperValue, i / (Steps - 1f))));
            texture.Apply();
            GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, 1, Steps), new Vector2(0.5f, 0.5f));
        }
    }
}
