using System;

namespace Dorvorio.Models.NPD.Companies
{
    /// <summary>
    /// A company as the NPD fact pages list it. The licence columns hold the NPD's own text.
    /// </summary>
    public interface ICompany
    {
        int OrganizationNumber { get; }
        string CompanyLongName { get; }
        string ShortName { get; }
        string Nation { get; }
        string SurveyPrefix { get; }
        int NpdId { get; }
        string LicenceOperatorCurrent { get; }
        string LicenceOperatorFormer { get; }
        string LicenceLicenceeCurrent { get; }
        string LicenceLicenceeFormer { get; }
        DateTime DateSync { get; }
    }
}
