/*
 * Immutable record of one company's share of one field's remaining reserves, which also carries
 * both NPD ids and two dates. The constructor copies its twelve arguments in order and checks none
 * of them, so units, ranges and whether CompanyShare is a fraction or a percent are whatever the
 * caller supplies.
 */
using System;

namespace Dorvorio.Models.NPD.Companies
{
    /// <summary>
    /// One row of the NPD company reserves list.
    /// </summary>
    public class CompanyReserve : ICompanyReserve
    {
        public string CompanyLongName { get; }
        public string FieldName { get; }
        public double RemainingOil { get; }
        public double RemainingGas { get; }
        public double RemainingNgl { get; }
        public double RemainingCondensate { get; }
        public double RemainingOilEquivalents { get; }
        public DateTime OfficialEstimationDate { get; }
        public double CompanyShare { get; }
        public int NpdIdField { get; }
        public int NpdIdCompany { get; }
        public DateTime DateSync { get; }

        /// <summary>
        /// Argument order matters: five adjacent doubles, two ints and two DateTimes share types,
        /// so swapping two of them still compiles and silently stores wrong values.
        /// </summary>
        public CompanyReserve(string companyLongName, string fieldName, double remainingOil, double remainingGas,
            double remainingNgl, double remainingCondensate, double remainingOilEquivalents,
            DateTime officialEstimationDate, double companyShare, int npdIdField, int npdIdCompany, DateTime dateSync)
        {
            CompanyLongName = companyLongName;
            FieldName = fieldName;
            RemainingOil = remainingOil;
            RemainingGas = remainingGas;
            RemainingNgl = remainingNgl;
            RemainingCondensate = remainingCondensate;
            RemainingOilEquivalents = remainingOilEquivalents;
            OfficialEstimationDate = officialEstimationDate;
            CompanyShare = companyShare;
            NpdIdField = npdIdField;
            NpdIdCompany = npdIdCompany;
            DateSync = dateSync;
        }
    }
}
