/*
 * Parses company rows from a comma-separated reader into Company objects, reading columns by fixed
 * position after skipping one header row. Any exception stops the load: the message and row
 * counter are logged and the companies read so far are returned. The reader is closed in every
 * case, and Save is not implemented.
 */
using UnityEngine;
using Dorvorio.Models.NPD.Companies;
using Dorvorio.Shared.Models.Internal.Utils;
using System;
using System.Collections.Generic;
using System.IO;

using CsvHelper;
using CsvHelper.Configuration;

namespace Dorvorio.IO.NPD.Companies
{
    public class CompanyIoCsv : ICompanyIo
    {
        #region Field Indices for CSV

        /// <summary>
        /// Zero-based column positions; header names are never consulted, so the CSV must keep this
        /// column order.
        /// </summary>
        private const int IDX_COMPANY_LONG_NAME = 0;
        private const int IDX_COMPANY_ORG_NUMBER_BRREG = 1;
        private const int IDX_COMPANY_SHORT_NAME = 2;
        private const int IDX_COMPANY_NATION = 3;
        private const int IDX_COMPANY_SURVEY_PREFIX = 4;
        private const int IDX_COMPANY_NPDID = 5;
        private const int IDX_COMPANY_LICENCE_OPERATOR_CURRENT = 6;
        private const int IDX_COMPANY_LICENCE_OPERATOR_FORMER = 7;
        private const int IDX_COMPANY_LICENCE_LICENCEE_CURRENT = 8;
        private const int IDX_COMPANY_LICNECE_LICENCEE_FORMER = 9;
        private const int IDX_DATESYNC_NPD = 10;

        #endregion

        public IList<ICompany> Load(TextReader reader)
        {
            // Fetch the csv file and parse it

            IList<ICompany> companies = new List<ICompany>();

            // config settings

            Configuration cnf = new Configuration();
            // Trimming strips surrounding whitespace from every field, and AllowComments makes the
            // parser skip lines starting with the comment character.
            cnf.AllowComments = true;
            cnf.Delimiter = ",";
            cnf.TrimOptions = TrimOptions.Trim;

            // parse and read data
            CsvReader csvReader = new CsvReader(new CsvParser(reader, cnf));
            int csvLineIndex = 1;
            try
            {
                // The first Read is needed before ReadHeader can take the header row; data rows
                // then start at the next Read.
                csvReader.Read();
                csvReader.ReadHeader();

                while (csvReader.Read())
                {
                    string companyLongName = csvReader.GetField<string>(IDX_COMPANY_LONG_NAME);
                    int companyOrgNumBrreg = Conversions.ParseInt(csvReader.GetField<string>(IDX_COMPANY_ORG_NUMBER_BRREG));
                    string companyShortName = csvReader.GetField<string>(IDX_COMPANY_SHORT_NAME);
                    string companyNation = csvReader.GetField<string>(IDX_COMPANY_NATION);
                    string companySurveyPrefix = csvReader.GetField<string>(IDX_COMPANY_SURVEY_PREFIX);
                    // Unlike the org number, the id is read untyped and given 0 as its fallback
                    // argument.
                    int companyNpdIdCompany = Conversions.ParseInt(csvReader.GetField(IDX_COMPANY_NPDID), 0);
                    string companyLicenceOperatorCurrent = csvReader.GetField<string>(IDX_COMPANY_LICENCE_OPERATOR_CURRENT);
                    string companyLicenceOperatorFormer = csvReader.GetField<string>(IDX_COMPANY_LICENCE_OPERATOR_FORMER);
                    string companyLicenceLicenceeCurrent = csvReader.GetField<string>(IDX_COMPANY_LICENCE_LICENCEE_CURRENT);
                    string companyLicenceLicenceeFormer = csvReader.GetField<string>(IDX_COMPANY_LICNECE_LICENCEE_FORMER);
                    // Date text is parsed against the shared NPD_DATE_PATTERN format.
                    DateTime dateSync = Conversions.ParseDate(csvReader.GetField<string>(IDX_DATESYNC_NPD), ConfigDataFormats.NPD_DATE_PATTERN);

                    companies.Add(new Company(companyOrgNumBrreg, companyLongName, companyShortName, companyNation
                        , companySurveyPrefix, companyNpdIdCompany, companyLicenceOperatorCurrent
                        , companyLicenceOperatorFormer, companyLicenceLicenceeCurrent, companyLicenceLicenceeFormer
                        , dateSync));

                    csvLineIndex += 1;
                }
            }
            catch (System.Exception e)
            {
                // Because the exception is not rethrown, callers get only the rows read before the
                // failure.
                UnityEngine.Debug.Log($"Error reading Company CSV file at line {csvLineIndex} : {e.Message}");
            }
            finally
            {
                // The reader is closed here even though the caller supplied it, so it cannot be
                // read again afterwards.
                reader.Close();
            }

            return companies;
        }

        public void Save(string destination, IList<ICompany> companies)
        {
            throw new System.NotImplementedException();
        }
    }
}
