using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using Dorvorio.Core.Util;
using Dorvorio.Models.WellLogs;
using Dorvorio.Shared.Models.Internal.Utils;

namespace Dorvorio.IO.LAS
{
    /// <summary>
    /// Reads a log table from CSV with a header row. A column whose name starts with "Well" gives
    /// the wellbore name; columns holding any text that is not a number are kept as text, the
    /// others as numbers (empty cells become NaN). Depth is the DEPT, DEPTH or MD column, in metres.
    /// </summary>
    public class LogIoCsv : ILogIo
    {
        public ILog LoadFromDisk(string path)
        {
            var log = LoadFromStream(File.ReadAllText(path));
            log.FileName = Path.GetFileName(path);
            return log;
        }

        public ILog LoadFromStream(string text)
        {
            var config = new Configuration
            {
                AllowComments = true,
                Delimiter = text.Split('\n')[0].Contains(';') ? ";" : ",",
                HasHeaderRecord = true,
                TrimOptions = TrimOptions.Trim,
                MissingFieldFound = null,
                BadDataFound = null
            };

            string[] headers;
            var rows = new List<string[]>();
            using (var csv = new CsvReader(new CsvParser(new StringReader(text), config)))
            {
                csv.Read();
                csv.ReadHeader();
                headers = csv.Context.HeaderRecord;
                while (csv.Read())
                    rows.Add(csv.Context.Record);
            }

            string Cell(string[] row, int index) => index < row.Length ? row[index] : string.Empty;
            bool IsNumber(string cell) => string.IsNullOrWhiteSpace(cell) || !double.IsNaN(Conversions.ParseDouble(cell, double.NaN));

            var wellbore = string.Empty;
            var values = new Dictionary<string, double[]>();
            var valuesString = new Dictionary<string, string[]>();
            for (var c = 0; c < headers.Length; c++)
            {
                var name = headers[c];
                var column = rows.Select(r => Cell(r, c)).ToArray();
                if (name.StartsWith("Well", StringComparison.OrdinalIgnoreCase))
                {
                    wellbore = column.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v)) ?? string.Empty;
                    continue;
                }

                if (column.All(IsNumber))
                    values[name] = column.Select(v => Conversions.ParseDouble(v, double.NaN)).ToArray();
                else
                    valuesString[name] = column;
            }

            return new GenericLog(string.Empty, wellbore, LogExtensions.GetNullValues(new[] { double.NaN }),
                new Dictionary<string, string>(), values, valuesString, LogExtensions.FindDepthKey(values), UnitSystem.Metric);
        }
    }
}
