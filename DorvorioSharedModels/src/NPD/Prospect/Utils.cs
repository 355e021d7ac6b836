/*
 * Lenient conversions for loosely typed property values: objects to text, and text to int or
 * double, using the invariant culture. Unparseable text yields a default value, which the
 * one-argument overloads set to 0 for ints and NaN for doubles.
 */
using System;
using System.Globalization;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public static class Utils
    {
        /// <summary>
        /// The invariant culture fixes '.' as the decimal separator regardless of the machine's
        /// locale.
        /// </summary>
        private static readonly IFormatProvider _cultureFormat = CultureInfo.InvariantCulture;

        /// <summary>
        /// Null becomes an empty string; any other object returns its ToString text.
        /// </summary>
        public static string TryParseString(object input)
        {
            if (input == null)
            {
                return String.Empty;
            }

            string s = String.Empty;
            if (input != null)
            {
                s = input.ToString();
            }

            return s;
        }

        /// <summary>
        /// Tries the plain integer text first, then the cleaner's output if a cleaner was given,
        /// and otherwise returns the default. Example: "12" gives 12; "12 m" with a cleaner that
        /// removes " m" gives 12; "abc" gives the default.
        /// </summary>
        public static int ParseInt(string strIntVal, int defaultValue, IStringNumberCleaner cleaner = null)
        {
            if (strIntVal == null)
            {
                return defaultValue;
            }
            var result = 0;
            if (!int.TryParse(strIntVal, NumberStyles.Integer, _cultureFormat, out result))
            {
                if (cleaner != null)
                {
                    if (!int.TryParse(cleaner.CleanString(strIntVal), NumberStyles.Integer, _cultureFormat,
                        out result))
                    {
                        result = defaultValue;
                    }
                }
                else
                {
                    result = defaultValue;
                }
            }

            return result;
        }

        public static int ParseInt(string strIntVal) => ParseInt(strIntVal, 0);

        /// <summary>
        /// Tries the text as given, then with commas turned into dots, then the cleaner's output.
        /// Example: "1,5" fails the first try because NumberStyles.Float rejects commas, then
        /// becomes 1.5. "1,234.5" turns into "1.234.5", fails, and returns the default.
        /// </summary>
        public static double ParseDouble(string strDoubleVal, double defaultValue, IStringNumberCleaner cleaner = null)
        {
            if (strDoubleVal == null)
            {
                return defaultValue;
            }
            var result = 0.0;
            if (!double.TryParse(strDoubleVal, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                strDoubleVal = TryReplaceDelimiter(strDoubleVal);
                if (!double.TryParse(strDoubleVal, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    if (cleaner != null)
                    {
                        if (!double.TryParse(cleaner.CleanString(strDoubleVal), NumberStyles.Float, CultureInfo.InvariantCulture,
                            out result))
                        {
                            result = defaultValue;
                        }
                    }
                    else
                    {
                        result = defaultValue;
                    }

                }
            }

            return result;
        }

        public static double ParseDouble(string strDoubleVal) => ParseDouble(strDoubleVal, Double.NaN);

        private static string TryReplaceDelimiter(string input)
        {
            var s = input;
            if (input.Contains(","))
            {
                s = input.Replace(',', '.');
            }

            return s;
        }
    }
}
