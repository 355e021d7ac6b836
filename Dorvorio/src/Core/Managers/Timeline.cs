using System;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Core.Managers
{
    /// <summary>
    /// The year the map shows, chosen on the history slider and kept in navigation states. It runs
    /// from the first Norwegian licensing round in 1965 to the current year, and starts at the
    /// current year.
    /// </summary>
    public class Timeline
    {
        private const int FirstYear = 1965;

        public event Action CurrentYearChanged;

        public IntRange YearRange { get; } = new IntRange(FirstYear, DateTime.Now.Year);
        public int CurrentYear { get; private set; } = DateTime.Now.Year;

        /// <summary>
        /// The year is kept inside the range; selecting the current year again raises nothing.
        /// </summary>
        public void SelectYear(int year)
        {
            year = Mathf.Clamp(year, YearRange.Min, YearRange.Max);
            if (year == CurrentYear) return;
            CurrentYear = year;
            CurrentYearChanged?.Invoke();
        }
    }
}
