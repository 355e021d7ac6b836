/*
 * Turns CSV text into a list of dictionaries, one per data row, keyed by the header cells.
 */
using System.Collections.Generic;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reads an NPD FactPages wellbore CSV by its header row; cells are trimmed and short rows
    /// leave the missing columns out.
    /// </summary>
    public abstract class WellInfoIoCsv : IWellInfoIo
    {
        public IList<Dictionary<string, string>> Load(TextReader reader)
        {
            var config = new Configuration
            {
                AllowComments = true,
                Delimiter = ",",
                HasHeaderRecord = true,
                TrimOptions = TrimOptions.Trim,
                MissingFieldFound = null,
                BadDataFound = null
            };
            var rows = new List<Dictionary<string, string>>();
            using (var csv = new CsvReader(new CsvParser(reader, config)))
            {
                // CsvHelper needs a Read before ReadHeader; the first record becomes the header.
                csv.Read();
                csv.ReadHeader();
                var headers = csv.Context.HeaderRecord;
                while (csv.Read())
                {
                    var record = csv.Context.Record;
                    var row = new Dictionary<string, string>();
                    // Bounding by both lengths drops cells past the last header; a repeated header
                    // name keeps the later cell.
                    for (var i = 0; i < headers.Length && i < record.Length; i++)
                    {
                        row[headers[i]] = record[i];
                    }
                    rows.Add(row);
                }
            }

            return rows;
        }
    }
}
