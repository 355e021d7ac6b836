using System;
using Dorvorio.Shared.Models.Internal.Colors;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Conversions between Unity colours (0-1 floats) and stored RGB colours (0-255 bytes), and
    /// small colour helpers.
    /// </summary>
    public static class ColorTools
    {
        /// <summary>
        /// The same colour with the given alpha.
        /// </summary>
        public static Color Alpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        /// <summary>
        /// The colour with its RGB channels scaled by factor (below 1 darkens it); alpha is kept.
        /// </summary>
        public static Color Tint(this Color color, float factor)
        {
            return new Color(color.r * factor, color.g * factor, color.b * factor, color.a);
        }

        /// <summary>
        /// The colour as stored RGB; alpha is dropped and channels are rounded.
        /// </summary>
        public static RGB ToRgb(this Color color)
        {
            return new RGB(ToByte(color.r), ToByte(color.g), ToByte(color.b));
        }

        public static Color ToUnityColor(this RGB rgb, float alpha = 1f)
        {
            return new Color(rgb.R / 255f, rgb.G / 255f, rgb.B / 255f, alpha);
        }

        /// <summary>
        /// The colour of 0-255 channel values, opaque.
        /// </summary>
        public static Color ToUnityColor(int r, int g, int b) => new Color(r / 255f, g / 255f, b / 255f);

        /// <summary>
        /// A readable text colour on the given background: a dark or light tint of the same hue,
        /// chosen by the background's perceived brightness.
        /// </summary>
        public static Color GetTintedContrastColor(this Color background)
        {
            var luminance = 0.299f * background.r + 0.587f * background.g + 0.114f * background.b;
            var target = luminance > 0.5f ? Color.black : Color.white;
            return Color.Lerp(background, target, 0.8f).Alpha(1f);
        }

        /// <summary>
        /// A colour from "#RRGGBB" or "#RRGGBBAA" (the '#' is optional).
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            var r = Convert.ToByte(hex.Substring(0, 2), 16);
            var g = Convert.ToByte(hex.Substring(2, 2), 16);
            var b = Convert.ToByte(hex.Substring(4, 2), 16);
            var a = hex.Length >= 8 ? Convert.ToByte(hex.Substring(6, 2), 16) : (byte)255;
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        /// <summary>
        /// An opaque colour with random channels.
        /// </summary>
        public static Color Random()
        {
            return new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1f);
        }

        /// <summary>
        /// An opaque mid grey of random lightness, for items with no colour of their own.
        /// </summary>
        public static Color RandomGrey()
        {
            var level = UnityEngine.Random.Range(0.3f, 0.7f);
            return new Color(level, level, level, 1f);
        }

        private static byte ToByte(float channel)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
        }
    }
}
