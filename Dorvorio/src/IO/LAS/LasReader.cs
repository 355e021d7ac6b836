/*
 * Parses log text in two steps. First, a format-specific pass collects the well name, the null
 * value, unique curve names, units and a flat list of data tokens. Then BuildLog cuts those tokens
 * into one column per curve. Both formats hand over the same shape, so they end in the same
 * layout. The constructor's null value is the fallback given to Conversions.ParseDouble whenever a
 * header supplies one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Models.WellLogs;
using Dorvorio.Shared.Models.Internal.Utils;

namespace Dorvorio.IO.LAS
{
    /// <summary>
    /// Parses well log text. LAS 2.0 text (~Version, ~Well, ~Curve and ~A sections, wrapped or
    /// not) is read by section; text without sections is read as a DEV table: "#" header lines
    /// (WELL NAME, NULL VALUE), one line of column names, then one row of numbers per line. The
    /// first curve is the depth; a depth unit of F, FT or FEET means imperial.
    /// </summary>
    public class LasReader
    {
        private static readonly char[] Whitespace = { ' ', '\t' };
        private readonly double _nullValue;

        /// <param name="nullValue">The null value used when the text names none.</param>
        public LasReader(double nullValue)
        {
            _nullValue = nullValue;
        }

        public AbstractLog ParseLasFromTextStream(string text)
        {
            // Carriage returns go first, so CRLF and LF text split alike. A single line starting
            // with '~' anywhere, even after spaces, makes the whole text LAS.
            var lines = text.Replace("\r", "").Split('\n');
            return lines.Any(l => l.TrimStart().StartsWith("~")) ? ParseLas(lines) : ParseDev(lines);
        }

        private AbstractLog ParseLas(string[] lines)
        {
            var wellbore = string.Empty;
            var nullValue = _nullValue;
            var curves = new List<string>();
            var units = new Dictionary<string, string>();
            var data = new List<string>();
            // Holds the letter after '~': "~Curve" gives 'C', and "~A" or "~ASCII" gives 'A'.
            // Lines in other sections, or after a bare "~", are parsed but kept nowhere.
            var section = ' ';

            foreach (var raw in lines)
            {
                var line = raw.Trim();
                // '#' lines are skipped in every section, data included.
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("~"))
                {
                    section = line.Length > 1 ? char.ToUpperInvariant(line[1]) : ' ';
                    continue;
                }

                // This check must come before the dot split, because data rows contain decimal
                // points. Rows are flattened into tokens, so a wrapped row spread over several
                // lines joins up in order.
                if (section == 'A')
                {
                    data.AddRange(line.Split(Whitespace, StringSplitOptions.RemoveEmptyEntries));
                    continue;
                }

                // MNEM.UNIT  DATA : DESCRIPTION
                var dot = line.IndexOf('.');
                if (dot < 0)
                    continue;
                var mnemonic = line.Substring(0, dot).Trim();
                var rest = line.Substring(dot + 1);
                var space = rest.IndexOfAny(Whitespace);
                var unit = space < 0 ? rest : rest.Substring(0, space);
                var colon = rest.LastIndexOf(':');
                // "NULL.  -999.25 : NULL VALUE" has an empty unit, because a space follows the
                // dot, and its value is the text before the last colon, "-999.25". "DEPT.M:Depth"
                // has no space, so the unit token is "M:Depth", the value is empty, and the next
                // split cuts the unit down to "M".
                var value = colon < 0 ? rest.Substring(unit.Length) : rest.Substring(unit.Length, Math.Max(0, colon - unit.Length));
                unit = unit.Split(':')[0].Trim();
                value = value.Trim();

                if (section == 'W')
                {
                    if (mnemonic.Equals("WELL", StringComparison.OrdinalIgnoreCase))
                        wellbore = value;
                    else if (mnemonic.Equals("NULL", StringComparison.OrdinalIgnoreCase))
                        nullValue = Conversions.ParseDouble(value, _nullValue);
                }
                else if (section == 'C')
                {
                    // Units are keyed by the de-duplicated name, so a second "GR" keeps its own
                    // unit under "GR:1".
                    var name = UniqueName(mnemonic, curves);
                    curves.Add(name);
                    units[name] = unit;
                }
            }

            return BuildLog(wellbore, nullValue, curves, units, data);
        }

        private AbstractLog ParseDev(string[] lines)
        {
            var wellbore = string.Empty;
            var nullValue = _nullValue;
            var curves = new List<string>();
            var data = new List<string>();

            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("="))
                    continue;
                if (line.StartsWith("#"))
                {
                    // Keys are matched case-insensitively on the text before the first colon; a
                    // later header overrides an earlier one.
                    var header = line.TrimStart('#').Trim();
                    var colon = header.IndexOf(':');
                    if (colon < 0)
                        continue;
                    var key = header.Substring(0, colon).Trim().ToUpperInvariant();
                    var value = header.Substring(colon + 1).Trim();
                    if (key == "WELL NAME")
                        wellbore = value;
                    else if (key == "NULL VALUE" || key == "UNDEFINED VALUE")
                        nullValue = Conversions.ParseDouble(value, _nullValue);
                    continue;
                }

                var tokens = line.Split(Whitespace, StringSplitOptions.RemoveEmptyEntries);
                // The first non-header line is always taken as the column names, even if it holds
                // numbers.
                if (curves.Count == 0)
                    foreach (var token in tokens)
                        curves.Add(UniqueName(token, curves));
                else
                    data.AddRange(tokens);
            }

            return BuildLog(wellbore, nullValue, curves, new Dictionary<string, string>(), data);
        }

        /// <summary>
        /// The data tokens run row after row; a last row cut short is dropped.
        /// </summary>
        private static AbstractLog BuildLog(string wellbore, double nullValue, List<string> curves,
            Dictionary<string, string> units, List<string> data)
        {
            // With no curves there is no column count to divide by.
            if (curves.Count == 0)
                throw new InvalidDataException("Log has no curves");

            // Tokens are row-major. With 3 curves and 10 tokens, rows is 3, curve c of row r is
            // token r*3+c, and the tenth token is ignored.
            var rows = data.Count / curves.Count;
            var values = new Dictionary<string, double[]>();
            for (var c = 0; c < curves.Count; c++)
            {
                var column = new double[rows];
                for (var r = 0; r < rows; r++)
                    column[r] = Conversions.ParseDouble(data[r * curves.Count + c], double.NaN);
                values[curves[c]] = column;
            }

            // Only a unit from a ~Curve line can mark the depth as imperial, so DEV tables, which
            // carry no units, always come out metric.
            var depthKey = curves[0];
            units.TryGetValue(depthKey, out var depthUnit);
            var unitSystem = IsFeet(depthUnit) ? UnitSystem.Imperial : UnitSystem.Metric;
            return new GenericLog(string.Empty, wellbore, LogExtensions.GetNullValues(new[] { nullValue }), units,
                values, null, depthKey, unitSystem);
        }

        private static bool IsFeet(string unit)
        {
            var u = (unit ?? string.Empty).Trim().ToUpperInvariant();
            return u == "F" || u == "FT" || u == "FEET";
        }

        /// <summary>
        /// A repeated curve name gets ":1", ":2"… so no column is lost.
        /// </summary>
        private static string UniqueName(string name, List<string> existing)
        {
            var unique = name;
            // With "GR" and "GR:1" present, "GR" becomes "GR:2"; the suffix always goes on the
            // original name, never stacking into "GR:1:1".
            for (var i = 1; existing.Contains(unique); i++)
                unique = $"{name}:{i}";
            return unique;
        }
    }
}
