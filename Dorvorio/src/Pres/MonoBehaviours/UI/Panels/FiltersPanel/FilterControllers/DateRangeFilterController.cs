/*
 * Edits a date-range filter with four searchable dropdowns (from year, from month, to year, to
 * month) plus an on/off toggle bound directly to the model's active flag. The year list is built
 * once at init from the span of the model's current value. Dropdown indices map back to years
 * through _yearRange and to months as index plus one. Any dropdown change raises OnChanged, and
 * Value() rebuilds the range from month starts and ends, or returns null when IsOn is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using DropdownStyle = Dorvorio.Pres.Utils.DropdownStyle;
using TMPro;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers
{
    public class DateRangeFilterController : FilterController<DateTimeRange, DateTimeRange>
    {
        [UsedImplicitly, SerializeField] private Toggle _activeToggle;
        [UsedImplicitly, SerializeField] private SearchableDropdown _fromYearDd;
        [UsedImplicitly, SerializeField] private SearchableDropdown _fromMonthDd;
        
        [UsedImplicitly, SerializeField] private SearchableDropdown _toYearDd;
        [UsedImplicitly, SerializeField] private SearchableDropdown _toMonthDd;

        [Space]
        [SerializeField] private TextMeshProUGUI _fromLabel;
        [SerializeField] private TextMeshProUGUI _toLabel;

        /// <summary>
        /// Years offered by both year dropdowns in ascending order; a year dropdown index is an
        /// index into this array.
        /// </summary>
        private int[] _yearRange;
        
        private int FromYear => FilterModel.CurrentValue.From.Year;
        private int FromMonth => FilterModel.CurrentValue.From.Month;
        
        private int ToYear => FilterModel.CurrentValue.To.Year;
        private int ToMonth => FilterModel.CurrentValue.From.Month;

        /// <summary>
        /// Value() returns null unless the toggle is on and the model's current years and months
        /// pass these checks.
        /// </summary>
        private bool IsOn => _activeToggle.isOn && FromYear > 0 && FromMonth >= 0 && ToYear > 0 && ToMonth >= 0;

        protected override Action OnChanged { get; set; }
        
        protected override void InitController()
        {
            var years = new List<int>();
            var stringYears = new List<string>();

            // Example: a current value running from 2019 to 2021 gives 2019, 2020 and 2021 in both
            // year dropdowns; if the from year is after the to year, the loop adds nothing.
            for (int i = FromYear; i <= ToYear; i++)
            {
                years.Add(i);
                stringYears.Add(i.ToString());
            }

            _yearRange = years.ToArray();
            
            var stringMonths = DateExtensions.MonthLong.Select((str) => str.Capitalize()).ToList();
            
            // The toggle starts from the model's own active flag and writes straight to
            // FilterModel.SetActive, not through OnChanged.
            _activeToggle.isOn = FilterModel.IsActiveSelf;

            _activeToggle.onValueChanged.AddListener(FilterModel.SetActive);
            
            // The defaults span the whole list: the first year and first month for the from bound,
            // the last year and last month for the to bound.
            _fromYearDd.SetOptions(stringYears, 0);
            _toYearDd.SetOptions(stringYears, _yearRange.Length - 1);

            _fromMonthDd.SetOptions(stringMonths, 0);
            _toMonthDd.SetOptions(stringMonths, stringMonths.Count - 1);

            // The four dropdowns share one handler that discards the selected index.
            SearchableDropdown[] dropdowns = { _fromYearDd, _fromMonthDd, _toMonthDd, _toYearDd };
            
            foreach (var searchableDropdown in dropdowns)
            {
                searchableDropdown.OnValueChanged += (_) => OnChanged?.Invoke();
            }
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _fromLabel.StyleTextKeepSize();
            _toLabel.StyleTextKeepSize();

            SearchableDropdown[] dropdowns = { _fromYearDd, _fromMonthDd, _toMonthDd, _toYearDd };

            foreach (var searchableDropdown in dropdowns)
            {
                searchableDropdown.SetTheme(style, DropdownStyle.Regular);
            }
        }

        protected override void SetControllerValue(DateTimeRange value)
        {
            // IndexOf returns -1 for a year not in _yearRange, and that value is passed to
            // SetValue unchanged.
            _fromYearDd.SetValue(_yearRange.ToList().IndexOf(value.From.Year));
            _toYearDd.SetValue(_yearRange.ToList().IndexOf(value.To.Year));

            // DateTime months are 1-based and the dropdown indices are 0-based, so March (3)
            // selects index 2.
            _fromMonthDd.SetValue(value.From.Month - 1);
            _toMonthDd.SetValue(value.To.Month - 1);
        }

        protected override DateTimeRange Value()
        {
            if (!IsOn)
                return null; 

            // The from bound is the start of its month and the to bound the end of its month; for
            // example, from month index 0 becomes the start of month 1 and to month index 2
            // becomes the end of month 3.
            return new DateTimeRange(
                DateExtensions.GetYearMonthStart(_yearRange[_fromYearDd.Value], _fromMonthDd.Value + 1),
                DateExtensions.GetYearMonthEnd(_yearRange[_toYearDd.Value], _toMonthDd.Value + 1));
        }
    }
}
