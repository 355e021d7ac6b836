using System;
using System.Globalization;
using Dorvorio.Shared.Models.NPD.Prospect;

namespace Dorvorio.Shared.Models.NOD.Prospect
{
    public static class Utils
    {
        /// <summary>
        /// Integers use en-US rules, so "1,000" is accepted with thousands but "1.000" is not.
        /// </summary>
        private static readonly IFormatProvider _cultureFormat = CultureInfo.GetCultureInfo("en-US");


        public static string TryParseString(this object input)
        {
            if (input == null)
            {
                return "";
            }

            string result = "";
            if (input != null)
            {
                result = input.ToString();
            }

            return result;
        }


        /// <summary>
        /// Tries a plain parse, then a cleaned parse if a cleaner is given, then falls back to the
        /// default. A null string gives the default.
        /// </summary>
        public static int ParseInt(this string strIntVal, int defaultValue, IStringNumberCleaner cleaner = null)
        {
            if (strIntVal == null)
            {
                return defaultValue;
            }

            if (!int.TryParse(strIntVal, NumberStyles.Integer, _cultureFormat,
                out var result))
            {
                if (cleaner != null)
                {
                    //If we have a cleaner, we should try to clean away possibly unwanted characters
                    //before using the default value.
                    if (!int.TryParse(cleaner.CleanString(strIntVal), NumberStyles.Integer, _cultureFormat, out result))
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

        public static int ParseInt(this string strIntVal)
        {
            return ParseInt(strIntVal, 0);
        }

        /// <summary>
        /// Null returns the default at once. Otherwise tries invariant parsing, then with commas
        /// turned into points, then cleaned, then the default.
        /// </summary>
        public static double ParseDouble(this string strDoubleVal, double defaultValue, IStringNumberCleaner cleaner = null)
        {
            if (strDoubleVal == null)
            {
                return defaultValue;
            }

            if (!double.TryParse(strDoubleVal, NumberStyles.Float, CultureInfo.InvariantCulture,
                out var result))
            {
                // Lets decimal-comma values parse, e.g. "12,5" becomes 12.5. A value like
                // "1,234.5" becomes "1.234.5" and fails this step.
                strDoubleVal = TryReplaceDelimiter(strDoubleVal);
                if (!double.TryParse(strDoubleVal, NumberStyles.Float, CultureInfo.InvariantCulture,
                    out result))
                {
                    if (cleaner != null)
                    {
                        //If we have a cleaner, we should try to clean away possibly unwanted characters
                        //before using the default value
                        if (!double.TryParse(cleaner.CleanString(strDoubleVal), NumberStyles.Float,
                            CultureInfo.InvariantCulture, out result))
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

        public static double ParseDouble(this string strDoubleVal)
        {
            // NaN marks an unparsable value, so it can be told apart from a real zero.
            return ParseDouble(strDoubleVal, double.NaN);
        }

        private static string TryReplaceDelimiter(string input)
        {
            string result = input;
            if (input.Contains(","))
            {
                result = input.Replace(",", ".");
            }

            return result;
        }
    }
}
