using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dorvorio.Shared.Models.Internal.Utils;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Number formatting and checks. Text is always in the invariant culture.
    /// </summary>
    public static class NumberExtensions
    {
        private const float FeetInMeters = 0.3048f;

        /// <summary>
        /// Group separators and a fixed number of decimals, e.g. 1234.5 gives "1,234.50".
        /// </summary>
        public static string FormatComma(this double value, int decimals = 2)
        {
            return value.ToString("N" + decimals, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fewer decimals the larger the value: none from 100, two from 1, otherwise three
        /// significant digits.
        /// </summary>
        public static string AutoFormatValue(this double value)
        {
            var magnitude = Math.Abs(value);
            if (magnitude >= 100)
                return value.ToString("N0", CultureInfo.InvariantCulture);
            if (magnitude >= 1)
                return value.ToString("0.##", CultureInfo.InvariantCulture);
            return value.ToString("G3", CultureInfo.InvariantCulture);
        }

        public static string AutoFormatValue(this float value)
        {
            return ((double)value).AutoFormatValue();
        }

        /// <summary>
        /// False for NaN and infinities.
        /// </summary>
        public static bool IsValidValue(this float value)
        {
            return !float.IsNaN(value) && !float.IsInfinity(value);
        }

        /// <summary>
        /// Decimals in the shortest text of the value, e.g. 0.25 gives 2.
        /// </summary>
        public static int GetNumberOfDecimals(this float value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture).GetNumberOfDecimals();
        }

        /// <summary>
        /// Rounds to the given number of decimals before narrowing (Conversions.DoubleToFloat).
        /// </summary>
        public static float DoubleToFloat(this double value, int decimals)
        {
            return Conversions.DoubleToFloat(value, decimals);
        }

        public static string ToStringInvariant(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static float FeetToMeters(this float feet)
        {
            return feet * FeetInMeters;
        }

        public static List<double> FeetToMeters(this List<double> feet)
        {
            return feet.Select(f => f * FeetInMeters).ToList();
        }
    }
}
