/*
 * Opens a CSV file by path, decodes it as ISO-8859-1 and turns each data row after the header into
 * a CompanyReserve, reading every column by position with TryGetField. Text columns fall back to
 * VALUE MISSING, numbers to zero and dates to default(DateTime). Path errors are printed and
 * rethrown, any other exception ends the loop with the rows gathered so far returned, and Save is
 * not implemented.
 */
using System;
using Dorvorio.Shared.Models.Internal.Utils;
using Dorvorio.Models.NPD.Companies;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using UnityEngine;

namespace Dorvorio.IO.NPD.Companies
{
    /// <summary>
    /// Reads company reserve shares by fixed column position; unlike the company loader, a field
    /// that fails to parse gets a default instead of stopping the load. A missing file throws.
    /// </summary>
    public class CompanyReservesIoCsv : ICompanyReservesIo
    {
        #region CSV Fields Indices

        /// <summary>
        /// Zero-based column positions; the header is read but never used to locate fields, so the
        /// file must keep this order.
        /// </summary>
        private const int IDX_COMPANY_LONG_NAME = 0;
        private const int IDX_FIELD_NAME = 1;
        private const int IDX_REMAINING_OIL = 2;
        private const int IDX_REMAINING_GAS = 3;
        private const int IDX_REMAINING_NGL = 4;
        private const int IDX_REMAINING_CONDENSATE = 5;
        private const int IDX_REMAINING_OILEQUIVILANTS = 6;
        private const int IDX_OFFICIAL_ESTIMATION_DATE = 7;
        private const int IDX_COMPANY_SHARE = 8;
        private const int IDX_NPD_ID_FIELD = 9;
        private const int IDX_NPD_ID_COMPANY = 10;
        private const int IDX_DATESYNC_NPD = 11;

        #endregion

        //Loads a text file  downloaded from FactPages, using "," as seperator
        public IList<ICompanyReserve> Load(string source)
        {
            // Fetch the csv file and parse it

            IList<ICompanyReserve> reserves = new List<ICompanyReserve>();

            // config settings

            Configuration cnf = new Configuration();
            cnf.AllowComments = true;
            cnf.Delimiter = ",";
            cnf.TrimOptions = TrimOptions.Trim;

            // parse and read data
            int csvLineIndex = 1;
            try
            {
                // The using declaration disposes the reader whenever the try block exits, normally
                // or by exception; ISO-8859-1 maps each byte to one character.
                using var reader = new StreamReader(source, Encoding.GetEncoding("iso-8859-1"));
                CsvReader csvReader = new CsvReader(new CsvParser(reader, cnf));

                csvReader.Read();
                csvReader.ReadHeader();
                while (csvReader.Read())
                {
                    if (!csvReader.TryGetField<string>(IDX_COMPANY_LONG_NAME, out var companyLongName))
                    {
                        companyLongName = "VALUE MISSING";
                    }

                    if (!csvReader.TryGetField<string>(IDX_FIELD_NAME, out var fieldName))
                    {
                        fieldName = "VALUE MISSING";
                    }

                    // For example, a cell holding n/a in this column gives remainingOil 0.0, which
                    // cannot be told apart from a real zero.
                    if (!csvReader.TryGetField<double>(IDX_REMAINING_OIL, out var remainingOil))
                    {
                        remainingOil = 0.0;
                    }

                    if (!csvReader.TryGetField<double>(IDX_REMAINING_GAS, out var remainingGas))
                    {
                        remainingGas = 0.0;
                    }

                    if (!csvReader.TryGetField<double>(IDX_REMAINING_NGL, out var remainingNgl))
                    {
                        remainingNgl = 0.0;
                    }

                    if (!csvReader.TryGetField<double>(IDX_REMAINING_CONDENSATE, out var remainingCondensate))
                    {
                        remainingCondensate = 0.0;
                    }

                    if (!csvReader.TryGetField<double>(IDX_REMAINING_OILEQUIVILANTS, out var remainingOilEquivilants))
                    {
                        remainingOilEquivilants = 0.0;
                    }

                    // Dates go through CsvHelper's own DateTime conversion, not the
                    // NPD_DATE_PATTERN parser the company loader uses, and an unparsed date
                    // becomes DateTime.MinValue.
                    if (!csvReader.TryGetField<DateTime>(IDX_OFFICIAL_ESTIMATION_DATE, out var officialEstimationDate))
                    {
                        officialEstimationDate = default;
                    }

                    if (!csvReader.TryGetField<double>(IDX_COMPANY_SHARE, out var companyShare))
                    {
                        companyShare = 0.0;
                    }

                    // An id of 0 therefore stands for a missing or non-integer id cell.
                    if (!csvReader.TryGetField<int>(IDX_NPD_ID_FIELD, out var npdIdField))
                    {
                        npdIdField = 0;
                    }

                    if (!csvReader.TryGetField<int>(IDX_NPD_ID_COMPANY, out var npdIdCompany))
                    {
                        npdIdCompany = 0;
                    }

                    if (!csvReader.TryGetField<DateTime>(IDX_DATESYNC_NPD, out var dateSyncNpd))
                    {
                        dateSyncNpd = default;
                    }

                    reserves.Add(new CompanyReserve(companyLongName, fieldName, remainingOil, remainingGas
                        , remainingNgl, remainingCondensate, remainingOilEquivilants, officialEstimationDate
                        , companyShare, npdIdField, npdIdCompany, dateSyncNpd));
                    
                    // Starting at 1, the counter equals the number of the data row being read when
                    // an exception is logged.
                    csvLineIndex += 1;
                }
            }
            catch (DirectoryNotFoundException exception)
            {
                // Path errors are printed and then rethrown, so they reach the caller.
                Console.WriteLine($"Error reading CompanyReserves CSV file: {exception.Message}");
                throw;
            }
            catch (FileNotFoundException exception)
            {
                Console.WriteLine($"Error reading CompanyReserves CSV file: {exception.Message}");
                throw;
            }
            catch (System.Exception e)
            {
                // Other errors are only printed, and the reserves parsed before the failing row
                // are returned as a partial list.
                Console.WriteLine($"Error reading CompanyReserves CSV file at line {csvLineIndex} : {e.Message}");
            }

            return reserves;
        }

        public void Save(string destination, IList<ICompanyReserve> companyReserves)
        {
            throw new NotImplementedException();
        }
    }
}
