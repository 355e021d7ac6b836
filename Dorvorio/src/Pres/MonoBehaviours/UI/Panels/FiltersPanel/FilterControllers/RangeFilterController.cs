using System;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers
{
    /// <summary>
    /// Binds a numeric filter to a two-handle range slider whose bounds come from the model's
    /// option range. Slider moves reach the model only when the range is valid and the model is
    /// active, and they go through a 0.5 s timer keyed by this filter's Id. When the model's
    /// options change and are valid, the slider is reset to the new bounds and the value is pushed
    /// back regardless of the active state.
    /// </summary>
    public class RangeFilterController : FilterController<FloatRange, FloatRange>
    {
        [SerializeField] private RangeSlider _slider;
        protected override Action OnChanged { get; set; }

        protected override void InitController()
        {
            _slider.Init(FilterModel.OptionRange, FilterModel.CurrentValue);
            _slider.SetHandleValueHidden(true);

            _slider.OnValueChange += range =>
            {
                // The key contains Id, so each filter's slider uses its own timer entry in
                // InputHandler.
                if (_slider.HasValidRange && Model.IsActive)
                    InputHandler.Instance.CallTimerId( $"range-filter-slider_{Id}", 0.5f, () => OnChanged?.Invoke());
            };

            FilterModel.OnOptionsChanged += () =>
            {
                if (FilterModel.IsValid)
                {
                    var range = FilterModel.OptionRange;
                    _slider.Init(range, FilterModel.CurrentValue);
                    OnChanged?.Invoke();
                }
            };
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _slider.StyleRangeSlider(style);
        }

        /// <summary>
        /// Skipped while the bounds are FloatRange.Zero or the slider reports no valid range, so an
        /// unset range does not move the handles.
        /// </summary>
        protected override void SetControllerValue(FloatRange value)
        {
            if (!FilterModel.OptionRange.Equals(FloatRange.Zero) && _slider.HasValidRange)
            {
                _slider.SetCurrentValue(value);
            }
        }

        protected override FloatRange Value() => _slider.Value;

    }
}
