using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Dorvorio.IO.WKT
{
    /// <summary>
    /// Reads shapes written as Well-Known Text ("POLYGON ((x y, x y, ...))") or as GeoJSON
    /// coordinate arrays into parts of [x, y(, z)] positions.
    /// </summary>
    public static class WktParser
    {
        private static readonly string[] ShapeTypes =
            { "Point", "MultiPoint", "LineString", "MultiLineString", "Polygon", "MultiPolygon" };

        /// <summary>
        /// The shape type named at the start of the text, e.g. "MultiPolygon"; "NullShape" when the
        /// text is not WKT.
        /// </summary>
        public static string GetShapeTypeFromWkt(string text)
        {
            var match = Regex.Match(text ?? "", @"^\s*([A-Z]+)\s*(Z|M|ZM)?\s*\(", RegexOptions.IgnoreCase);
            if (!match.Success) return "NullShape";
            return ShapeTypes.FirstOrDefault(x => x.Equals(match.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) ?? "NullShape";
        }

        /// <summary>
        /// One part for each innermost coordinate list: a ring, a line or the points of a
        /// multipoint.
        /// </summary>
        public static IList<double[][]> ParseData(string text)
        {
            var parts = new List<double[][]>();
            text = text.Trim();
            if (text.StartsWith("["))
            {
                AddJsonParts(JArray.Parse(text), parts);
                return parts;
            }

            foreach (Match group in Regex.Matches(text, @"\(([^()]*)\)"))
            {
                parts.Add(group.Groups[1].Value.Split(',').Select(ParsePosition).ToArray());
            }
            return parts;
        }

        private static double[] ParsePosition(string position)
        {
            return position.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        }

        private static void AddJsonParts(JArray array, List<double[][]> parts)
        {
            if (array.Count == 0) return;
            if (array[0].Type != JTokenType.Array)
            {
                parts.Add(new[] { array.Values<double>().ToArray() });
                return;
            }
            if (array[0].First?.Type != JTokenType.Array)
            {
                parts.Add(array.Select(x => x.Values<double>().ToArray()).ToArray());
                return;
            }
            foreach (var child in array)
            {
                AddJsonParts((JArray)child, parts);
            }
        }
    }
}
