/*
 * Static helpers that turn text, taken directly or from a string dictionary, into doubles, floats,
 * ints, text and dates. They also hold degree/radian factors and a direction and inclination
 * calculation between two points. Each dictionary overload looks up the key, returns the default
 * when it is absent and otherwise calls the string overload. The short overloads supply the
 * default: NaN for double and float, 0 for int, an empty string for text and DateTime.MaxValue for
 * dates. Numbers are parsed in the invariant culture first, with an optional IStringNumberCleaner
 * as the last attempt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dorvorio.Shared.Models.NPD.Prospect;
using JetBrains.Annotations;

namespace Dorvorio.Shared.Models.Internal.Utils
{
    public class Conversions
    {
        /// <summary>
        /// Used only by ParseDate's exact-pattern attempt, so culture-specific parts of a pattern
        /// follow Norwegian rules there.
        /// </summary>
        private static readonly CultureInfo NorwegianCulture = new CultureInfo("nb-NO");
        private static readonly string ShortDateFormat = "d"; 

        /// <summary>
        /// Invariant culture used by the float, int and dictionary-date parsers and by
        /// TryConvertDouble's second attempt.
        /// </summary>
        private static readonly IFormatProvider _cultureFormat = CultureInfo.InvariantCulture;
        
        /// <summary>
        /// DEG2RAD is pi/180 and RAD2DEG is 180/pi.
        /// </summary>
        public const double DEG2RAD = 0.017453292519943295;
        public const double RAD2DEG = 57.29577951308232;
        
        /// <summary>
        /// Tries the current culture first, without group separators, then the invariant culture
        /// with ',' replaced by '.', so "1,5" is 1.5 in any culture. Unparseable text gives 0.0,
        /// not NaN. A null argument throws on Trim().
        /// </summary>
        public static double TryConvertDouble(string strValue)
        {
            strValue = strValue.Trim();
            var retVal = 0.0;
         
            if (double.TryParse(strValue, NumberStyles.Float, CultureInfo.CurrentCulture, out var d)) {
                retVal = d;
            } else if (double.TryParse(strValue.Replace(",", "."), NumberStyles.Float, _cultureFormat, out d)) {
                retVal = d;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the input with each ',' turned into '.', or unchanged when there is no comma.
        /// </summary>
        private static string TryReplaceDelimiter(string input)
        {
            var res = input;
            if (input.Contains(","))
            {
                res = input.Replace(",", ".");
            }

            return res;
        }

        /// <summary>
        /// Tries the text as invariant, then with commas turned into dots, then through the
        /// cleaner, and only then returns defaultValue. Example: "1,5" fails the first attempt
        /// because NumberStyles.Float allows no group separator, then parses as 1.5. "1,234.5"
        /// becomes "1.234.5" and fails, so it goes to the cleaner or the default. Null returns
        /// defaultValue at once.
        /// </summary>
        public static double ParseDouble(string strDoubleVal, double defaultValue,  [CanBeNull] IStringNumberCleaner cleaner = null)
        {
            if (strDoubleVal == null) return defaultValue;
            
            
            double value;
            if (!double.TryParse(strDoubleVal, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                strDoubleVal = TryReplaceDelimiter(strDoubleVal);
                if (!double.TryParse(strDoubleVal, NumberStyles.Float,  CultureInfo.InvariantCulture, out value))
                {
                    if (cleaner != null)
                    {
                        // The cleaner receives the comma-replaced string, not the original.
                        if (!double.TryParse(cleaner.CleanString(strDoubleVal), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        {
                            value = defaultValue;
                        }
                    }
                    else
                    {
                        value = defaultValue;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// A NaN default lets callers detect failure with double.IsNaN, since 0 could be real data.
        /// </summary>
        public static double ParseDouble(string strDoubleVal)
        {
            return ParseDouble(strDoubleVal, double.NaN);
        }



        /// <summary>
        /// The value found is parsed without a cleaner.
        /// </summary>
        public static double ParseDouble(IDictionary<string, string> dict, string key, double defaultValue)
        {
            if (dict.TryGetValue(key, out var dblVal))
            {
                return ParseDouble(dblVal, defaultValue);
            }
            return defaultValue;
        }

        public static double ParseDouble(IDictionary<string, string> dict, string key)
        {
            return ParseDouble(dict, key, double.NaN);
        }

        /// <summary>
        /// Unlike ParseDouble there is no comma-to-dot step, so "1,5" gives defaultValue unless the
        /// cleaner makes it parseable.
        /// </summary>
        public static float ParseFloat(string strFloatVal, float defaultValue, [CanBeNull] IStringNumberCleaner cleaner = null)
        {
            if (strFloatVal == null) return defaultValue;
            if (!float.TryParse (strFloatVal, NumberStyles.Float, _cultureFormat, out var value))
            {
                if (cleaner != null)
                {
                    if (!float.TryParse(cleaner.CleanString(strFloatVal), NumberStyles.Float, _cultureFormat, out value))
                    {
                        value = defaultValue;
                    }
                }
                else
                {
                    value = defaultValue;
                }
            }
            return value;
        }
        
        public static float ParseFloat(string strFloatVal)
        {
            return ParseFloat(strFloatVal, float.NaN);
        }
        public static float ParseFloat (IDictionary<string, string> dict, string key, float defaultValue)
        {
            if (dict.TryGetValue (key, out var dblVal)) {
                return ParseFloat (dblVal, defaultValue);
            }

            return defaultValue;
        }

        public static float ParseFloat (IDictionary<string, string> dict, string key)
        {
            return ParseFloat (dict, key, float.NaN);
        }
        
        /// <summary>
        /// Rounds the widened value to the number of decimals in the float's string form, removing
        /// widening noise. Example: 0.1f becomes 0.1, not 0.100000001490116. The string is
        /// written without exponent, so 1E-05f keeps its 5 decimals; Math.Round takes at most 15.
        /// </summary>
        public static double FloatToDouble(float value)
        {
            var tmp = value.ToString("0.###############", CultureInfo.InvariantCulture).Replace(',','.').Split('.');
            var decimals = tmp.Length == 2 ? tmp[1].Length : 0;

            return Math.Round(value, decimals);
        }

        /// <summary>
        /// Rounds in double precision, then narrows to the nearest float: (1.23456, 2) gives 1.23f.
        /// Math.Round throws when decimals is outside 0 to 15.
        /// </summary>
        public static float DoubleToFloat(double value, int decimals)
        {
            return  (float) Math.Round(value, decimals);
        }

        /// <summary>
        /// NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -42 " gives
        /// -42. "4.0", "1,000" and values outside the int range fail TryParse and fall through to
        /// the cleaner or defaultValue.
        /// </summary>
        public static int ParseInt(string strIntVal, int defaultValue, [CanBeNull] IStringNumberCleaner cleaner = null)
        {
            if (strIntVal == null) return defaultValue;
            if (!int.TryParse (strIntVal, NumberStyles.Integer, _cultureFormat, out var value))
            {
                if (cleaner != null)
                {
                    if (!int.TryParse(cleaner.CleanString(strIntVal), NumberStyles.Integer, _cultureFormat, out value))
                    {
                        value = defaultValue;
                    }
                }
                else
                {
                    value = defaultValue;
                }
            }

            return value;
        }
        
        /// <summary>
        /// With 0 as the default, a failed parse looks the same as the text "0".
        /// </summary>
        public static int ParseInt(string strIntVal)
        {
            return ParseInt(strIntVal, 0);
        }

        public static int ParseInt (IDictionary<string, string> dict, string key, int defaultValue)
        {
            if (dict.TryGetValue (key, out var intVal)) {
                return ParseInt (intVal, defaultValue);
            }

            return defaultValue;
        }

        public static int ParseInt (IDictionary<string, string> dict, string key)
        {
            return ParseInt (dict, key, 0);
        }

        /// <summary>
        /// Matches "null" in any letter case ("NULL", "Null") and maps it to defaultValue; any
        /// other value, including an empty string, is returned as stored.
        /// </summary>
        public static string ParseText (IDictionary<string, string> dict, string key, string defaultValue)
        {
            if (dict.TryGetValue (key, out var text))
            {
                if (text.ToLower().Equals("null"))
                {
                    text = defaultValue;
                }

                return text;
            }

            return defaultValue;
        }
        
        public static string ParseText (IDictionary<string, string> dict, string key)
        {
            return ParseText (dict, key, string.Empty);
        }

        /// <summary>
        /// Unlike the dictionary overload this check is case-sensitive: only "null" maps to
        /// defaultValue, and "NULL" is returned unchanged.
        /// </summary>
        public static string ParseText(string aString, string defaultValue)
        {
            if ("null".Equals(aString))
            {
                return defaultValue;
            }

            return aString;
        }
        
        public static string[] ParseTextArray(string[] aString)
        {
            if (aString == null)
            {
                return new string[0];
            }
            
            if ("null".Equals(aString))
            {
                return new string[0];
            }

            return aString;
        }

        /// <summary>
        /// First tries an exact match against datePattern in nb-NO, then a free-form parse in the
        /// current culture, so input that misses the pattern can still parse depending on the
        /// machine's culture.
        /// </summary>
        public static DateTime ParseDate(string date, string datePattern, DateTime defaultDateValue)
        {
            if (DateTime.TryParseExact(date, datePattern, NorwegianCulture, DateTimeStyles.None, out DateTime tempDate))
            {
                return tempDate;
            }
            if (DateTime.TryParse(date, out tempDate))
            {
                return tempDate;
            }
            // Blank or unparseable text gets defaultDateValue.
            return defaultDateValue;
        }

        public static DateTime ParseDate(string date, string datePattern)
        {
            // DateTime.MaxValue as default marks a failed parse without colliding with real dates.
            return ParseDate(date, datePattern, DateTime.MaxValue);
        }

        public static DateTime ParseDate(string date)
        {
            return ParseDate(date, "dd.MM.yyyy");
        }

        /// <summary>
        /// Blank, whitespace-only or any-case "null" values return defaultValue. Dots in both
        /// pattern and value become slashes, and "/" in an invariant-culture format matches a
        /// literal '/'. So "dd.MM.yyyy" with "05.03.2021" becomes "dd/MM/yyyy" with "05/03/2021",
        /// which gives 5 March 2021. There is no free-form fallback here.
        /// </summary>
        public static DateTime ParseDate (IDictionary<string, string> dict, string key, string datePattern, DateTime defaultValue)
        {
            if (dict.TryGetValue (key, out var strDate)) {
                if (string.IsNullOrWhiteSpace (strDate) || "null".Equals(strDate.ToLower())) {
                    return defaultValue;
                }

                datePattern = datePattern.Replace (".", "/");
                strDate = strDate.Replace (".", "/");

                // A value that does not match the pattern gives defaultValue.
                return DateTime.TryParseExact(strDate, datePattern, _cultureFormat, DateTimeStyles.None, out var date)
                    ? date : defaultValue;

            }

            return defaultValue;
        }
        

        
        /// <summary>
        /// Gives the horizontal direction and the inclination of the line from point 1 to point 2,
        /// taking X and Y as horizontal and Z as the vertical axis.
        /// </summary>
        public static void DrillingDecIncFromXYZ(double x1, double y1, double z1, double x2, double y2, double z2, out double decl, out double incl)
        {
            // Vector from 1 to 2
            var vecX = x2 - x1;
            var vecY = y2 - y1;
            var vecZ = z2 - z1;
			
            // Vectorlength
            var vectorlengthX = Math.Sqrt(Math.Pow(vecX,2)+Math.Pow(vecY,2));
            var vectorlengthY = vecZ;
            
            // vectorlengthX holds the horizontal length and vectorlengthY the Z difference. decl
            // is measured from +Y toward +X in degrees, between -180 and 180: dx=1, dy=0 gives 90,
            // and dx=0, dy=-1 gives 180. incl is Atan2's result, 0 along +Z and pi/2 for a
            // horizontal line.
            decl = Math.Atan2(vecX, vecY)*RAD2DEG;
            incl = Math.Atan2(vectorlengthX, vectorlengthY);
        }
        
        
    }
}
