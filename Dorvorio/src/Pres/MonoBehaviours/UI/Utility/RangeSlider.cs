using System;
using System.Globalization;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// Two-handle slider choosing a sub-range of a range. The low handle never passes the high
    /// one. OnValueChange fires on every move, OnEditEnd when a handle is let go.
    /// </summary>
    public class RangeSlider : MonoBehaviour
    {
        [SerializeField] private CustomSingleSlider _lowSlider;
        [SerializeField] private CustomSingleSlider _highSlider;
        [SerializeField] private TMP_Text _lowText;
        [SerializeField] private TMP_Text _highText;

        public Action<FloatRange> OnValueChange;
        public Action<FloatRange> OnEditEnd;

        private FloatRange _range = FloatRange.Zero;
        private bool _listening;
        private bool _settingValue;

        /// <summary>
        /// False while the range is empty (from equals to), e.g. before the options are known.
        /// </summary>
        public bool HasValidRange => _range.Range() > 0f;
        public FloatRange Value => new FloatRange(_lowSlider.value, _highSlider.value);
        public float MinValue => _lowSlider.value;
        public float MaxValue => _highSlider.value;

        /// <summary>
        /// Off snaps both handles to whole numbers.
        /// </summary>
        public bool UseFloatValues
        {
            get => !_lowSlider.wholeNumbers;
            set
            {
                _lowSlider.wholeNumbers = !value;
                _highSlider.wholeNumbers = !value;
            }
        }

        public bool Interactible
        {
            get => _lowSlider.interactable;
            set
            {
                _lowSlider.interactable = value;
                _highSlider.interactable = value;
            }
        }

        /// <summary>
        /// Sets the range and selects all of it.
        /// </summary>
        public void Init(FloatRange range) => Init(range, range);

        public void Init(FloatRange range, FloatRange value)
        {
            Listen();
            _range = new FloatRange(range.Min, range.Max);
            _settingValue = true;
            foreach (var slider in new[] {_lowSlider, _highSlider})
            {
                slider.minValue = _range.From;
                slider.maxValue = _range.To;
            }
            _settingValue = false;
            SetCurrentValue(value);
        }

        /// <summary>
        /// Moves the handles to the value, clamped to the range, without raising OnValueChange.
        /// </summary>
        public void SetCurrentValue(FloatRange value)
        {
            var clamped = FloatRange.Clamp(new FloatRange(value.Min, value.Max), _range);
            _lowSlider.SetValueWithoutNotify(clamped.From);
            _highSlider.SetValueWithoutNotify(clamped.To);
            RefreshTexts();
        }

        public void SetHandleValueHidden(bool hidden)
        {
            if (_lowText) _lowText.gameObject.SetActive(!hidden);
            if (_highText) _highText.gameObject.SetActive(!hidden);
        }

        private void Listen()
        {
            if (_listening) return;
            _listening = true;
            _lowSlider.onValueChanged.AddListener(low => OnHandleMoved(true, low));
            _highSlider.onValueChanged.AddListener(high => OnHandleMoved(false, high));
            _lowSlider.OnSliderReleased += _ => OnEditEnd?.Invoke(Value);
            _highSlider.OnSliderReleased += _ => OnEditEnd?.Invoke(Value);
        }

        /// <summary>
        /// A handle pushed past the other one takes the other one along.
        /// </summary>
        private void OnHandleMoved(bool low, float value)
        {
            if (_settingValue) return;
            if (low && value > _highSlider.value) _highSlider.SetValueWithoutNotify(value);
            if (!low && value < _lowSlider.value) _lowSlider.SetValueWithoutNotify(value);
            RefreshTexts();
            OnValueChange?.Invoke(Value);
        }

        private void RefreshTexts()
        {
            if (_lowText) _lowText.text = _lowSlider.value.ToString("0.##", CultureInfo.InvariantCulture);
            if (_highText) _highText.text = _highSlider.value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
