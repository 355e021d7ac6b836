using System;
using System.Globalization;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Month names and month bounds for date filters, and date display.
    /// </summary>
    public static class DateExtensions
    {
        /// <summary>
        /// Full month names in lower case, January first.
        /// </summary>
        public static readonly string[] MonthLong =
        {
            "january", "february", "march", "april", "may", "june",
            "july", "august", "september", "october", "november", "december"
        };

        /// <summary>
        /// Midnight at the start of the month (month 1-12).
        /// </summary>
        public static DateTime GetYearMonthStart(int year, int month)
        {
            return new DateTime(year, month, 1);
        }

        /// <summary>
        /// The last tick of the month (month 1-12), so the whole last day is included.
        /// </summary>
        public static DateTime GetYearMonthEnd(int year, int month)
        {
            return GetYearMonthStart(year, month).AddMonths(1).AddTicks(-1);
        }

        /// <summary>
        /// False for the unset date (DateTime.MinValue).
        /// </summary>
        public static bool IsValid(this DateTime date)
        {
            return date != default;
        }

        /// <summary>
        /// The day as year-month-day, e.g. "2024-03-07".
        /// </summary>
        public static string FormatDate(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
