/*
 * Parses wellbore core CSV text into WellboreCore objects, reading each column by a header name
 * taken from a WellboreCoreCsvRow member name. A BadDataFound callback flags the current row, and
 * a flagged row is skipped while the loop goes on. The flag is reset and the line counter advanced
 * after every row. Conversion errors from Conversions are not caught here, so one unconvertible
 * value ends the whole parse and reaches the caller.
 */
using System.Collections.Generic;
using System.IO;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Shared.Models.Internal.Utils;
using CsvHelper;
using CsvHelper.Configuration;
using UnityEngine;

namespace Dorvorio.IO.NPD.Wells
{
    public static class WellboreCoreIoUtils
    {
        public static List<IWellboreCore> Parse(TextReader reader) 
        {
            var coreList = new List<IWellboreCore>();


            // csv parsing logic
            int lineno = 1;

            // MissingFieldFound set to null makes CsvHelper ignore a missing column instead of
            // throwing, so an absent field does not stop the parse.
            Configuration config = new Configuration
            {
                AllowComments = true,
                Delimiter = ",",
                HasHeaderRecord = true,
                TrimOptions = TrimOptions.Trim,
                MissingFieldFound = null,
            };

            bool isRecordBad = false;

            // The callback closes over isRecordBad and lineno, so it marks whichever row is being
            // read when the malformed field is met.
            config.BadDataFound = context =>
            {
                isRecordBad = true;
                Debug.LogError($"Bad data found at line {lineno}");
            };

            var csv = new CsvReader(new CsvParser(reader, config));

            /* Skip header */
            csv.Read();
            csv.ReadHeader();

            /* Process the rest of the rows */
            while (csv.Read())
            {
                csv.GetRecord<dynamic>();

                // A row with bad data produces no object and no further error; only the log line
                // records it.
                if (!isRecordBad)
                {
                    /* Parse the CSV into WellboreCore objects */
                    string wellbore                = csv.GetField<string>(nameof(WellboreCoreCsvRow.wlbName));
                    int coreNumber                 = Conversions.ParseInt(csv.GetField(nameof(WellboreCoreCsvRow.wlbCoreNumber)));

                    double coreIntervalTop         = Conversions.ParseDouble(csv.GetField<string>(nameof(WellboreCoreCsvRow.wlbCoreIntervalTop)));
                    double coreIntervalBottom      = Conversions.ParseDouble(csv.GetField<string>(nameof(WellboreCoreCsvRow.wlbCoreIntervalBottom)));
                    string coreIntervalUom         = csv.GetField<string>(nameof(WellboreCoreCsvRow.wlbCoreIntervalUom));

                    double totalCoreLength         = Conversions.ParseDouble(csv.GetField<string>(nameof(WellboreCoreCsvRow.wlbTotalCoreLength)));
                    int coresTotal                 = Conversions.ParseInt(csv.GetField(nameof(WellboreCoreCsvRow.wlbNumberOfCores)));

                    string coreSampleAvailable     = csv.GetField<string>(nameof(WellboreCoreCsvRow.wlbCoreSampleAvailable));
                    int nPdId                      = Conversions.ParseInt(csv.GetField(nameof(WellboreCoreCsvRow.wlbNPDID_wellbore)));
                    System.DateTime coreDateUpdated= Conversions.ParseDate(csv.GetField<string>(nameof(WellboreCoreCsvRow.wlbCoreDateUpdated)));
                    System.DateTime sourceDate     = Conversions.ParseDate(csv.GetField<string>(nameof(WellboreCoreCsvRow.datesyncNPD)));

                    coreList.Add(new WellboreCore(
                        wellbore,
                        coreNumber,

                        // Core interval
                        coreIntervalTop,
                        coreIntervalBottom,
                        coreIntervalUom,

                        // Core totals
                        totalCoreLength,
                        coresTotal,
                        coreSampleAvailable,

                        nPdId,
                        coreDateUpdated,
                        sourceDate
                    ));
                }

                // Clearing the flag here keeps one bad row from suppressing every row after it.
                isRecordBad = false;
                lineno++;
            }

            return coreList;
        }
    }
}
