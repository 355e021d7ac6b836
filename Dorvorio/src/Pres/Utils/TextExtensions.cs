using Dorvorio.Core.Util;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Small text helpers.
    /// </summary>
    public static class TextExtensions
    {
        /// <summary>
        /// True for null or empty text; white space counts as text.
        /// </summary>
        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

        /// <summary>
        /// The text with its first letter in upper case.
        /// </summary>
        public static string Capitalize(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Digits after the decimal point of a number written with '.', e.g. "12.50" gives 2; no
        /// point gives 0.
        /// </summary>
        public static int GetNumberOfDecimals(this string number)
        {
            var point = number.IndexOf('.');
            if (point < 0)
                return 0;

            var end = point + 1;
            while (end < number.Length && char.IsDigit(number[end]))
                end++;
            return end - point - 1;
        }

        /// <summary>
        /// True for a file extension or name of a supported image type.
        /// </summary>
        public static bool IsImage(this string extension)
        {
            return FileExtensionUtils.HasImageExtension(extension);
        }
    }
}
