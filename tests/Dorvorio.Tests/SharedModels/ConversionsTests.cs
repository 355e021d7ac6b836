/*
 * Checks the Conversions helpers on numbers and dates as they come from data files. Each parse
 * falls back to a given value when the input is null, blank or unreadable. When no fallback is
 * passed, the tests show NaN for doubles and floats, 0 for integers and DateTime.MaxValue for
 * dates. An optional cleaner strips listed unit strings so that a second attempt can succeed. Row
 * overloads look a key up in a dictionary and treat the text null, in lower or upper case, as
 * missing.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.Internal.Utils;
using Dorvorio.Shared.Models.NPD.Prospect;
using Xunit;

namespace Dorvorio.Tests.SharedModels
{
    /// <summary>
    /// Conversions on numbers and dates as they come out of data files.
    /// </summary>
    public class ConversionsTests
    {
        [Fact]
        public void ReadsNumbersAndDatesAsWrittenInFiles()
        {
            // The comma is taken as a decimal point, so "1,5" is 1.5, neither fifteen nor a
            // thousands-separated number.
            Assert.Equal(1.5, Conversions.ParseDouble("1,5", double.NaN));
            Assert.Equal(2.25, Conversions.ParseDouble("2.25"));
            Assert.Equal(42, Conversions.ParseInt("42"));
            // Dotted dates are read day first: 01.02.2020 is day 1 of month 2.
            Assert.Equal(new DateTime(2020, 2, 1), Conversions.ParseDate("01.02.2020"));
        }

        [Fact]
        public void MissingOrUnreadableNumbersGiveTheDefault()
        {
            Assert.Equal(7.0, Conversions.ParseDouble(null, 7.0));
            // With no fallback argument, an unreadable double gives NaN.
            Assert.True(double.IsNaN(Conversions.ParseDouble("n/a")));
            // Integers are read with the integer style only, so a decimal is not an integer.
            Assert.Equal(-1, Conversions.ParseInt("1.0", -1));
            // With no fallback argument, an unreadable integer gives 0.
            Assert.Equal(0, Conversions.ParseInt("abc"));
        }

        [Fact]
        public void CleanerStripsUnitsBeforeTheSecondTry()
        {
            // With " " listed, "1 200" loses its space and reads as 1200. With " m" listed, "12 m"
            // reads as 12.
            var cleaner = new StandardStringNumberCleaner(new[] { " m", " " });

            Assert.Equal(12f, Conversions.ParseFloat("12 m", float.NaN, cleaner));
            Assert.Equal(1200, Conversions.ParseInt("1 200", 0, cleaner));
            Assert.Equal(12.0, Conversions.ParseDouble("12 m", double.NaN, cleaner));
            // Null input gives the fallback even when a cleaner is passed.
            Assert.Equal(5, Conversions.ParseInt(null, 5, cleaner));
            // Without a cleaner the unit makes the text unreadable, so the default NaN comes back.
            Assert.True(float.IsNaN(Conversions.ParseFloat("12 m")));
        }

        [Fact]
        public void BlankOrUnreadableDateGivesTheDefault()
        {
            Assert.Equal(DateTime.MaxValue, Conversions.ParseDate("  "));
            Assert.Equal(DateTime.MaxValue, Conversions.ParseDate("not a date"));
        }

        [Fact]
        public void CommaDecimalsAndSmallFloatsKeepTheirValue()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The current culture is set to one whose decimal separator is a dot, which shows the
            // comma is still read as a decimal. The original culture is restored in finally so
            // later tests see it unchanged.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                Assert.Equal(1.5, Conversions.TryConvertDouble("1,5"));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            // 1e-5f widened by a plain cast to double is not exactly 0.00001. FloatToDouble gives
            // a double that compares equal to 0.00001.
            Assert.Equal(0.00001, Conversions.FloatToDouble(1e-5f));
        }

        [Fact]
        public void DatesFromARowAreReadWithThePatternAndNullMeansMissing()
        {
            var row = new Dictionary<string, string> { { "Spud", "01.02.2020" }, { "Completed", "null" }, { "Survey", "spring 2020" } };
            var fallback = new DateTime(1900, 1, 1);

            Assert.Equal(new DateTime(2020, 2, 1), Conversions.ParseDate(row, "Spud", "dd.MM.yyyy", fallback));
            // The text null, a key not in the row, and a value that does not match dd.MM.yyyy each
            // give the fallback.
            Assert.Equal(fallback, Conversions.ParseDate(row, "Completed", "dd.MM.yyyy", fallback));
            Assert.Equal(fallback, Conversions.ParseDate(row, "Absent", "dd.MM.yyyy", fallback));
            Assert.Equal(fallback, Conversions.ParseDate(row, "Survey", "dd.MM.yyyy", fallback));
        }

        [Fact]
        public void TheTextNullStandsForAMissingValue()
        {
            var row = new Dictionary<string, string> { { "Operator", "NULL" }, { "Block", "15/9" } };

            // "NULL" in upper case counts as missing as well, so the fallback n/a comes back. With
            // no fallback argument, a present value is returned as written.
            Assert.Equal("n/a", Conversions.ParseText(row, "Operator", "n/a"));
            Assert.Equal("15/9", Conversions.ParseText(row, "Block"));
            Assert.Equal("none", Conversions.ParseText("null", "none"));
            // A null array gives an empty result, not null.
            Assert.Empty(Conversions.ParseTextArray(null));
        }
    }
}
