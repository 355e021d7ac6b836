/*
 * Binds one surface's display settings to popup controls and writes every edit back straight away.
 * InitSurfaceSettingPopup fills the controls from the surface's stored settings without firing
 * their events. It sets _surface only at the end, so Apply ignores anything raised while the
 * controls are being filled. Every control calls Apply, which builds settings from the stored
 * ones, overwrites them with the controls' current values and hands the result to the surface.
 * Listeners are wired once in InitBase, so the popup can be reused for another surface.
 */
using System.Globalization;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Surfaces;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Surfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Surfaces
{
    /// <summary>
    /// Display settings of one surface: colour gradient, the depth range the colours span, the
    /// depth per colour band, hillshade, and contour lines at an interval. Every change is applied
    /// to the surface at once.
    /// </summary>
    public class SurfaceSettingsPopup : PopupPanel
    {
        [SerializeField] private TMP_Text _title;
        [SerializeField] private TMP_Dropdown _gradientDropdown;
        [SerializeField] private SurfaceGradients _gradients;
        [SerializeField] private RangeSlider _depthRangeSlider;
        [SerializeField] private TMP_InputField _colorSectionInput;
        [SerializeField] private Toggle _hillshadeToggle;
        [SerializeField] private Toggle _contoursToggle;
        [SerializeField] private TMP_InputField _contourIntervalInput;
        [SerializeField] private TMP_Text[] _labels;

        private SurfaceObject2D _surface;
        /// <summary>
        /// Guards InitBase against adding each listener again on reuse, which would apply every
        /// change several times.
        /// </summary>
        private bool _baseInited;

        private void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;
            PreferredAlignment = Alignment.Right;

            _gradientDropdown.onValueChanged.AddListener(_ => Apply());
            _depthRangeSlider.OnEditEnd += _ => Apply();
            // Text fields apply on end of edit, so partial input isn't parsed while the user
            // types.
            _colorSectionInput.onEndEdit.AddListener(_ => Apply());
            _hillshadeToggle.onValueChanged.AddListener(_ => Apply());
            _contoursToggle.onValueChanged.AddListener(_ => Apply());
            _contourIntervalInput.onEndEdit.AddListener(_ => Apply());
        }

        public void InitSurfaceSettingPopup(GeologicalSurface geologicalSurface)
        {
            InitBase();
            // Cleared first, so events raised while the controls are filled, such as by the
            // dropdown options, reach neither the previous surface nor the new one.
            _surface = null;
            var surface = geologicalSurface.SurfaceObject2D;
            var settings = surface.SurfacePopupUserSettings;
            var utilities = surface.SurfaceClient.SurfaceCoordinateUtilities;

            _title.text = geologicalSurface.SurfaceName;
            // A missing gradient asset or array gives zero options.
            var gradientCount = _gradients != null && _gradients.gradient != null ? _gradients.gradient.Length : 0;
            // Options are numbered from 1, but the dropdown value is a zero-based index, so value
            // 0 shows as "Gradient 1".
            _gradientDropdown.SetOptions(Enumerable.Range(1, gradientCount).Select(i => $"Gradient {i}"), settings.SelectedGradient);
            // Without coordinate utilities the slider isn't initialised here, and Apply still
            // reads whatever min and max it currently holds.
            if (utilities != null)
                _depthRangeSlider.Init(new FloatRange(utilities.MinValueDepth, utilities.MaxValueDepth),
                    new FloatRange(settings.DepthRangeMinValue, settings.DepthRangeMaxValue));
            // Invariant culture, so the text round-trips with the invariant parse in Apply.
            _colorSectionInput.SetTextWithoutNotify(settings.ColorSectionSize.ToString(CultureInfo.InvariantCulture));
            _hillshadeToggle.SetIsOnWithoutNotify(settings.HillshadeToggle);
            _contoursToggle.SetIsOnWithoutNotify(settings.ContoursToggle);
            _contourIntervalInput.SetTextWithoutNotify(settings.ContoursIntervalRange.ToString(CultureInfo.InvariantCulture));

            _surface = surface;
        }

        /// <summary>
        /// Band size and contour interval keep their last value when the input is not a whole
        /// number above zero.
        /// </summary>
        private void Apply()
        {
            if (_surface == null) return;

            // Built from the stored settings, then the fields this popup shows are overwritten
            // from the controls.
            var settings = new SurfacePopupUserSettingData(_surface.SurfacePopupUserSettings)
            {
                SelectedGradient = _gradientDropdown.value,
                DepthRangeMinValue = _depthRangeSlider.MinValue,
                DepthRangeMaxValue = _depthRangeSlider.MaxValue,
                HillshadeToggle = _hillshadeToggle.isOn,
                ContoursToggle = _contoursToggle.isOn
            };
            // Rejects non-integers, zero and negatives, keeping the stored value: "2.5", "0" or
            // "-3" leave ColorSectionSize unchanged, while "10" sets it. The input text isn't
            // reset, so it can differ from the stored value.
            if (int.TryParse(_colorSectionInput.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var section) && section > 0)
                settings.ColorSectionSize = section;
            // The same rule applies to the contour interval.
            if (int.TryParse(_contourIntervalInput.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var interval) && interval > 0)
                settings.ContoursIntervalRange = interval;

            _surface.UpdateSurfaceSettings(settings);
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _title.StyleText(TextType.Header3);
            _labels.StyleText(TextType.Regular);
            _gradientDropdown.StyleDropdown(style);
            _depthRangeSlider.StyleRangeSlider(style);
            _colorSectionInput.StyleInputField(style);
            _contourIntervalInput.StyleInputField(style);
            _hillshadeToggle.StyleToggle(style);
            _contoursToggle.StyleToggle(style);
        }
    }
}
