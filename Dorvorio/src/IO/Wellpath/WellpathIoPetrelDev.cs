/*
 * Parses deviation text line by line into header values and a numeric table, then picks columns by
 * name to build a WellpathRaw. Header values that are absent keep the defaults set at the start,
 * and missing columns are passed on as null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorvorio.Models.Wellpath;
using Dorvorio.Shared.Models.Internal.Utils;

namespace Dorvorio.IO.Wellpath
{
    /// <summary>
    /// Reads a Petrel well deviation (.dev) file: "#" header lines (WELL NAME, WELL KB and the
    /// "COORDINATE SYSTEM ED50-UTM31" line), one line of column names, then one row per station.
    /// The MD, X, Y and Z columns are used; without Z it is taken as KB - TVD.
    /// </summary>
    public class WellpathIoPetrelDev : IWellpathIo
    {
        private static readonly char[] Whitespace = { ' ', '\t' };

        public IWellpathRaw LoadFromFile(string path)
        {
            return LoadFromStream(File.ReadAllText(path));
        }

        public IWellpathRaw LoadFromStream(string text)
        {
            var wellbore = "Unknown";
            var kellyBushing = 0d;
            var datum = "UnknownDatum";
            var utmZone = 0;
            string[] columns = null;
            var rows = new List<double[]>();

            foreach (var raw in text.Replace("\r", "").Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("="))
                    continue;

                if (line.StartsWith("#"))
                {
                    var header = line.TrimStart('#').Trim();
                    var upper = header.ToUpperInvariant();
                    var colon = header.IndexOf(':');
                    // The value is everything after the first colon, or empty when there is no
                    // colon.
                    var value = colon < 0 ? string.Empty : header.Substring(colon + 1).Trim();
                    if (upper.StartsWith("WELL NAME"))
                        wellbore = value;
                    else if (upper.StartsWith("WELL KB"))
                        kellyBushing = Conversions.ParseDouble(value.Split(Whitespace, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(), 0d);
                    else if (upper.Contains("COORDINATE SYSTEM"))
                        ReadCoordinateSystem(header.Substring(upper.IndexOf("COORDINATE SYSTEM") + 17).Trim(), ref datum, ref utmZone);
                    continue;
                }

                var tokens = line.Split(Whitespace, StringSplitOptions.RemoveEmptyEntries);
                if (columns == null)
                    columns = tokens.Select(t => t.ToUpperInvariant()).ToArray();
                else
                    rows.Add(tokens.Select(t => Conversions.ParseDouble(t, double.NaN)).ToArray());
            }

            if (columns == null)
                throw new InvalidDataException($"Wellpath for {wellbore} has no column header");

            double[] Column(string name)
            {
                var index = Array.IndexOf(columns, name);
                // A short row gives NaN for the columns it lacks; an absent column gives null
                // rather than an array.
                return index < 0 ? null : rows.Select(r => index < r.Length ? r[index] : double.NaN).ToArray();
            }

            // A Z column wins. Otherwise Z is KB minus TVD: KB 25 and TVD 1000 give -975. With
            // neither column, z is null.
            var z = Column("Z") ?? Column("TVD")?.Select(tvd => kellyBushing - tvd).ToArray();
            return new WellpathRaw(wellbore, kellyBushing, Column("MD"), Column("X"), Column("Y"), z, datum, utmZone);
        }

        /// <summary>
        /// "ED50-UTM31" gives datum ED50 and zone 31.
        /// </summary>
        private static void ReadCoordinateSystem(string system, ref string datum, ref int utmZone)
        {
            var parts = system.Split('-', ' ');
            // An empty first part leaves the default datum in place.
            if (parts[0].Length > 0)
                datum = parts[0];
            var utm = system.ToUpperInvariant().IndexOf("UTM", StringComparison.Ordinal);
            if (utm >= 0)
                utmZone = Conversions.ParseInt(new string(system.Skip(utm + 3).TakeWhile(char.IsDigit).ToArray()), 0);
        }
    }
}
