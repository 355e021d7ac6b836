/*
 * Parses core photo CSV text into WellboreCorePhoto objects, reading each column by a header name
 * taken from a WellboreCorePhotoCsvRow member name. Missing columns are reported through the log
 * instead of an exception. Any other exception ends the loop and is logged with the current row
 * number. The rows read so far are then returned, so the caller never sees the error.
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
    public static class WellboreCorePhotoIoUtils
    {
        public static List<IWellboreCorePhoto> Parse(TextReader reader)
        {
            var coreList = new List<IWellboreCorePhoto>();

            // csv parsing logic
            int lineno = 1;

            Configuration config = new Configuration
            {
                AllowComments = true,
                Delimiter = ",",
                HasHeaderRecord = true,
                TrimOptions = TrimOptions.Trim,

                MissingFieldFound = null
            };

            // Replaces the null handler set just above. CsvHelper calls it instead of throwing
            // when a named column is absent, and the null guard keeps string.Join from failing
            // when no header names are passed.
            config.MissingFieldFound = (headerNames, index, context) =>
            {
                Debug.Log($"Field with names ['{string.Join("', '", headerNames ?? new string[0])}'] at index '{index}' was not found. ");
            };

            var csv = new CsvReader(new CsvParser(reader, config));

            try
            {
                /* Skip header */
                csv.Read();
                csv.ReadHeader();

                /* Process the rest of the rows */
                while (csv.Read())
                {
                    /* Parse the CSV into WellboreCorePhoto objects */
                    string wellbore = csv.GetField<string>(nameof(WellboreCorePhotoCsvRow.wlbName));
                    int coreNumber = Conversions.ParseInt(csv.GetField(nameof(WellboreCorePhotoCsvRow.wlbCoreNumber)));

                    string photoTitle = csv.GetField<string>(nameof(WellboreCorePhotoCsvRow.wlbCorePhotoTitle));
                    string photoImgUrl = csv.GetField<string>(nameof(WellboreCorePhotoCsvRow.wlbCorePhotoImgUrl));

                    int nPdId = Conversions.ParseInt(csv.GetField(nameof(WellboreCorePhotoCsvRow.wlbNPDID_wellbore)));
                    System.DateTime coreDateUpdated = Conversions.ParseDate(csv.GetField<string>(nameof(WellboreCorePhotoCsvRow.wlbCorePhotoDateUpdated)));

                    coreList.Add(new WellboreCorePhoto(
                        wellbore,
                        coreNumber,

                        photoTitle,
                        photoImgUrl,

                        nPdId,
                        coreDateUpdated
                    ));

                    // lineno advances only after a row is added, so the logged number is the
                    // failing data row, counted from 1.
                    lineno++;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(
                    $"Error reading CSV file at line {lineno} : {e.Message}");
            }

            return coreList;
        }
    }
}
