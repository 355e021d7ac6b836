using System;
using System.Globalization;
using Dorvorio.Core.Util;

namespace Dorvorio.Pres.Utils
{
    public static class CoordinateConversions
    {
        /// <summary>
        /// A latitude or longitude in decimal degrees written in the formatting, with the
        /// hemisphere letter: DD "60.5° N", DDM "60° 30' N", DMS "60° 30' 0\" N". The number format
        /// sets the decimals of the last part. UTM is not a geographic formatting and throws.
        /// </summary>
        public static string Format(double value, GlobeAxis axis, CoordinateFormatting formatting, NumberFormatInfo numberFormat)
        {
            var hemisphere = axis == GlobeAxis.Latitude ? (value < 0 ? "S" : "N") : (value < 0 ? "W" : "E");
            var absolute = Math.Abs(value);
            var degrees = Math.Floor(absolute);
            var minutes = (absolute - degrees) * 60;

            switch (formatting)
            {
                case CoordinateFormatting.DD:
                    return $"{absolute.ToString("F", numberFormat)}° {hemisphere}";
                case CoordinateFormatting.DDM:
                    return $"{degrees}° {minutes.ToString("F", numberFormat)}' {hemisphere}";
                case CoordinateFormatting.DMS:
                    var wholeMinutes = Math.Floor(minutes);
                    var seconds = (minutes - wholeMinutes) * 60;
                    return $"{degrees}° {wholeMinutes}' {seconds.ToString("F", numberFormat)}\" {hemisphere}";
                default:
                    throw new ArgumentOutOfRangeException(nameof(formatting), formatting, null);
            }
        }
    }
}
