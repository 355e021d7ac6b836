/*
 * A popup around a ColorPicker. InitBase sets it up once, and from then on every change in the
 * picker updates the preview image and is passed on through OnColorSelected. SetColor sets the
 * preview and the picker from code. SetUseAlpha shows or hides the alpha slider and forces full
 * opacity when alpha is off.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public class ColorPickerPopup : PopupPanel
    {
        [Space]
        [SerializeField] private Image _colorPreview;
        [SerializeField] private ColorPicker _colorPicker;
            

        public System.Action<Color> OnColorSelected;

        private bool _baseInited;
        /// <summary>
        /// Returns itself so that calls can be chained. Calls after the first do nothing because of
        /// _baseInited.
        /// </summary>
        public ColorPickerPopup InitBase()
        {
            if (_baseInited)
            {
                return this;
            }

            _baseInited = true;
            RectTr.SetDeltaHeight(200);

            // Removes listeners added in code earlier, so ColorPicked is the only runtime
            // listener.
            _colorPicker.onValueChanged.RemoveAllListeners();
            _colorPicker.onValueChanged.AddListener(ColorPicked);
            
            SetThemeInherited(Startup.ApplicationSettings.Theme.UiStyle);
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _colorPicker.StyleColorPicker(style);
        }

        private void ColorPicked(Color color)
        {
            _colorPreview.color = color;
            OnColorSelected?.Invoke(color);
        }

        public void SetUseAlpha(bool useAlpha)
        {
            // With alpha off the current color keeps its RGB values and gets alpha 1, for example
            // (1, 0, 0, 0.4) becomes (1, 0, 0, 1); with alpha on it stays the same.
            _colorPicker.CurrentColor = _colorPicker.CurrentColor.Alpha(useAlpha ? _colorPicker.CurrentColor.a : 1);
            _colorPicker.AlphaSlider.gameObject.SetActive(useAlpha);
        }

        public void SetColor(Color color)
        {
            // The preview is set here as well, so it matches the new color even without a change
            // event from the picker.
            _colorPreview.color = color;
            _colorPicker.CurrentColor = color;
        }
    }
}
