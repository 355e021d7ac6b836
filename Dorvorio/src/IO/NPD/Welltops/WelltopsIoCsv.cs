/*
 * Reads and writes well tops as CSV. LoadWelltops takes each data row by fixed column positions
 * from WelltopsCsvIndex and converts the two depths with Conversions.ParseDouble. It stops at the
 * first failing row, logs it and returns the tops gathered so far. SaveWelltops writes a header
 * from the WelltopsCsvIndex names, then one row per welltop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dorvorio.IO.utils;
using Dorvorio.Models.NPD.Welltops;
using Dorvorio.Shared.Models.Internal.Utils;
using CsvHelper;
using CsvHelper.Configuration;
using UnityEngine;

namespace Dorvorio.IO.NPD.Welltops
{
    public class WelltopsIoCsv : IWelltopsIO
    {
        /// <summary>
        /// The header is read but columns are taken by position, so the file's column order must
        /// match WelltopsCsvIndex whatever its header names say.
        /// </summary>
        public IList<IWelltop> LoadWelltops(TextReader textReader)
        {
            List<IWelltop> topList = new List<IWelltop>();

            Configuration config = new Configuration
            {
                AllowComments = true,
                Delimiter = ",",
                TrimOptions = TrimOptions.Trim
            };

            var csv = new CsvReader(new CsvParser(textReader, config));

            // 0 marks a failure while reading the header; from the first data row on it holds the
            // 1-based data row number.
            int lineno = 0;

            try
            {
                /* Skip header */
                csv.Read();
                csv.ReadHeader();

                lineno = 1;

                /* Process the rest of the rows */
                while (csv.Read())
                {
                    string nPdId =
                        csv.GetField<string>((int) WelltopsCsvIndex.NPDID_WELLBORE);
                    double topDepthTvdm =
                        Conversions.ParseDouble(
                            csv.GetField<string>((int) WelltopsCsvIndex.WELLBORE_TVD_TOP_DEPTH
                            )
                        );
                    double topDepthMdm =
                        Conversions.ParseDouble(
                            csv.GetField<string>((int) WelltopsCsvIndex.WELLBORE_MD_TOP_DEPTH
                            )
                        );
                    string wellboreName =
                        csv.GetField<string>((int) WelltopsCsvIndex.WELLBORE_NAME);
                    string topName =
                        csv.GetField<string>((int) WelltopsCsvIndex.STRAT_UNIT_NAME);

                    topList.Add(new Welltop(
                        wellboreName,
                        nPdId,
                        topDepthTvdm,
                        topDepthMdm,
                        topName
                    ));

                    lineno++;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(
                    $"Error reading Welltop CSV file at line {lineno} : {e.Message}");
            }
            finally
            {
                // Runs on success and failure alike, so the CSV reader is disposed even when a row
                // throws.
                csv.Dispose();
            }

            return topList;
        }

        /// <summary>
        /// Writes a header row and one row per welltop in the column order LoadWelltops reads,
        /// with invariant-culture numbers, so the file loads back to the same welltops.
        /// </summary>
        public void SaveWelltops(string destination, IList<IWelltop> welltops)
        {
            // Passing false overwrites any existing file instead of appending to it.
            using (var writer = new StreamWriter(destination, false, System.Text.Encoding.UTF8))
            using (var csv = new CsvWriter(writer))
            {
                // Enum.GetNames returns the names ordered by their underlying values, so the
                // header follows the index order.
                foreach (var column in Enum.GetNames(typeof(WelltopsCsvIndex)))
                {
                    csv.WriteField(column);
                }
                csv.NextRecord();

                foreach (var welltop in welltops)
                {
                    csv.WriteField(welltop.Well);
                    csv.WriteField(welltop.NpdId);
                    csv.WriteField(welltop.Name);
                    // Invariant culture keeps a decimal point whatever the machine's locale, e.g.
                    // 1234.5 is written as "1234.5" and not "1234,5".
                    csv.WriteField(welltop.Top.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    csv.WriteField(welltop.TvdTop.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    csv.NextRecord();
                }
            }
        }
    }
}
