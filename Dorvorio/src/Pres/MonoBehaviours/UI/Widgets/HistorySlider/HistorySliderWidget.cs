/*
 * Docked widget showing a year slider bound to the shared Timeline from the UI manager. InitWidget
 * subscribes to the timeline's year-changed event and sets the slider range and value and the
 * from/to fields from the timeline's year range and current year. Dragging the slider selects a
 * year on the timeline. A year change from anywhere updates the handle label and animates the
 * handle to the new year. Editing the from/to fields changes only the slider's bounds, accepting
 * either a bare year or a date string.
 */
using System;
using System.Globalization;
using Dorvorio.Core.Managers;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Surfaces;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.HistorySlider
{
    public class HistorySliderWidget : Dockables.UiWidget
    {
        [SerializeField] private Slider TimeSlider;
        [SerializeField] private Image Background;
        [SerializeField] private Image SliderHandle;
        [SerializeField] private Text SliderButtonText;
        [SerializeField] private InputField FromDateInputField;
        [SerializeField] private InputField ToDateInputField;

        /// <summary>
        /// Assigned in InitWidget; every other method reads it, so InitWidget must run first.
        /// </summary>
        private Timeline _timeline;

        #region - Widget Initialization

        // ==============================
        // Init and Setup
        // ==============================

        protected override Dockables.UiWidget InitWidget()
        {
            _timeline = AppManagers.UiManager.Instance.Timeline;

            _timeline.CurrentYearChanged += UpdateSliderButtonText;
            _timeline.CurrentYearChanged += MoveSliderButtonToCurrentYear;
            int from = _timeline.YearRange.From;
            int to = _timeline.YearRange.To;

            TimeSlider.minValue = from;
            TimeSlider.maxValue = to;
            TimeSlider.value = _timeline.CurrentYear;

            // Registered after the initial value is set, so that assignment does not call
            // SelectYear.
            TimeSlider.onValueChanged.AddListener(OnSliderValueChanged);

            FromDateInputField.text = from.ToStringInvariant();
            ToDateInputField.text = to.ToStringInvariant();

            ToDateInputField.text = to.ToStringInvariant();

            UpdateSliderButtonText();
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }
        #endregion

        #region - UI updating
        protected override void SetThemeInherited(IUiStyle style)
        {
            TimeSlider.SetSelectableFontFromTheme(style);
            SliderHandle.color = style.UiActivePrimary;
            Background.color = style.UiDark;
            FromDateInputField.SetSelectableFontFromTheme(style);
            ToDateInputField.SetSelectableFontFromTheme(style);
        }
        public void UpdateFromDate(UnityEngine.UI.InputField input)
        {
            int year;
            // A whole number is used as the year directly, e.g. "1998" gives 1998. Anything else
            // is parsed as a date and its year taken, e.g. "2001-06-15" gives 2001. Text that is
            // neither makes DateTime.Parse throw a FormatException.
            TimeSlider.minValue = int.TryParse(input.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out year) ? year : DateFromString(input.text).Year;
        }

        public void UpdateToDate(UnityEngine.UI.InputField input)
        {
            int year;
            TimeSlider.maxValue = int.TryParse(input.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out year) ? year : DateFromString(input.text).Year;
        }

        private DateTime DateFromString(string inputText)
        {
            // Invariant culture keeps parsing independent of the user's locale settings.
            return DateTime.Parse(inputText, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeLocal);
        }

        private void UpdateSliderButtonText()
        {
            SliderButtonText.text = _timeline.CurrentYear.ToStringInvariant();
        }

        private void MoveSliderButtonToCurrentYear()
        {
            // Tweens the handle to the new year over 2 seconds without raising onValueChanged,
            // so the steps do not call SelectYear.
            DOTween.To(() => TimeSlider.value, v => TimeSlider.SetValueWithoutNotify(v), _timeline.CurrentYear, 2);
        }

        /// <summary>
        /// The tween handler is detached while the year is selected, so a year picked by dragging
        /// does not start a tween that moves the handle under the user. The label handler stays
        /// attached and still updates.
        /// </summary>
        private void OnSliderValueChanged(float value)
        {
            _timeline.CurrentYearChanged -= MoveSliderButtonToCurrentYear;
            // The cast truncates toward zero, e.g. 1999.7 gives 1999.
            int year = (int)value;
            _timeline.SelectYear(year);
            _timeline.CurrentYearChanged += MoveSliderButtonToCurrentYear;
        }
        #endregion
        #region - Widget Initialization

        // ==============================
        // Init and Setup
        // ==============================

        public override WidgetPrefs GetDefaultPrefs()
        {
            return new WidgetPrefs(false, false, new Vector2(0.5f, 0.8f));
        }

        #endregion
    }
}
