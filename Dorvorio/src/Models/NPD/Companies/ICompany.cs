using System;

namespace Dorvorio.Models.NPD.Companies
{
    /// <summary>
    /// A company as the NPD fact pages list it.
    /// </summary>
    public interface ICompany
    {
        int OrganizationNumber { get; }
        string CompanyLongName { get; }
        int NpdId { get; }
        DateTime DateSync { get; }
    }
}
