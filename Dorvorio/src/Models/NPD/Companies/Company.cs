/*
 * Holds one company record as fixed values. The constructor copies its eleven arguments into
 * get-only properties, and nothing changes them afterwards. Through ICompany, callers see only
 * four of these values: the organization number, the long name, the NPD id and the sync date.
 */
using System;

namespace Dorvorio.Models.NPD.Companies
{
    /// <summary>
    /// One row of the NPD company list.
    /// </summary>
    public class Company : ICompany
    {
        public int OrganizationNumber { get; }
        public string CompanyLongName { get; }
        public string ShortName { get; }
        public string Nation { get; }
        public string SurveyPrefix { get; }
        public int NpdId { get; }
        public string LicenceOperatorCurrent { get; }
        public string LicenceOperatorFormer { get; }
        public string LicenceLicenceeCurrent { get; }
        public string LicenceLicenceeFormer { get; }
        public DateTime DateSync { get; }

        /// <summary>
        /// Arguments bind by position, and seven of them are strings. Swapping two strings at a
        /// call site still compiles, but it puts each value in the other's property.
        /// </summary>
        public Company(int organizationNumber, string companyLongName, string shortName, string nation,
            string surveyPrefix, int npdId, string licenceOperatorCurrent, string licenceOperatorFormer,
            string licenceLicenceeCurrent, string licenceLicenceeFormer, DateTime dateSync)
        {
            OrganizationNumber = organizationNumber;
            CompanyLongName = companyLongName;
            ShortName = shortName;
            Nation = nation;
            SurveyPrefix = surveyPrefix;
            NpdId = npdId;
            LicenceOperatorCurrent = licenceOperatorCurrent;
            LicenceOperatorFormer = licenceOperatorFormer;
            LicenceLicenceeCurrent = licenceLicenceeCurrent;
            LicenceLicenceeFormer = licenceLicenceeFormer;
            DateSync = dateSync;
        }
    }
}
