using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers
{
    /// <summary>
    /// Keeps the outline of an outline material the same width on screen: the material's
    /// _OutlineWidth, taken as pixels when the component starts, is turned into world units on
    /// every zoom.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class OutlineMaterialScaler : ObjectSizeScaler
    {
        private const string OutlineWidthProperty = "_OutlineWidth";

        private Material _material;
        private float _pixelWidth;

        protected override void Apply(float orthographicSize)
        {
            if (!_material)
            {
                _material = GetComponent<MeshRenderer>().material;
                _pixelWidth = _material.GetFloat(OutlineWidthProperty);
            }

            _material.SetFloat(OutlineWidthProperty, _pixelWidth * WorldPerPixel(orthographicSize));
        }
    }
}
