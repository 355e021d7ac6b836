/*
 * Adapts a licence licensee record to the company interface, marking the company as a current
 * licensee and copying whether it is the operator.
 */
using Dorvorio.Models.NPD.Licences;

namespace Dorvorio.Core.Companies
{
    public class CompanyCoreFromLicenceLicencee : ICompanyCore
    {
        public string OperatorName { get; }
        public string ShortName { get; }
        public int OrganizationNumber { get; }
        public NationCode NationCode { get; }

        public bool CurrentlyLicenceOperator { get; }
        public bool FormerLicenceOperator { get; }
        public bool CurrentlyLicenceLicencee { get; }
        public bool FormerLicenceLicencee { get; }
        public int NpdId { get; }

        public CompanyCoreFromLicenceLicencee(ILicenceLicensee licencee)
        {
            OperatorName = licencee.CompanyLongName;
            // ShortName also takes the long name, while NationCode, NpdId and the former-role
            // flags keep their default values.
            ShortName = licencee.CompanyLongName;
            OrganizationNumber = 0;
            CurrentlyLicenceOperator = licencee.IsOperator;
            CurrentlyLicenceLicencee = true;
        }
    }
}
