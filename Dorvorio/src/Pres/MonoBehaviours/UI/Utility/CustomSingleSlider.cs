using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// A slider that also tells when the user lets go of it, so a value can be taken once per drag
    /// instead of on every move.
    /// </summary>
    public class CustomSingleSlider : Slider
    {
        public Action<float> OnSliderReleased;

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            OnSliderReleased?.Invoke(value);
        }
    }
}
