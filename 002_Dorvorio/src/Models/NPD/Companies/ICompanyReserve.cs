using System;

namespace Dorvorio.Models.NPD.Companies
{
    /// <summary>
    /// A company's share of the remaining reserves of one field, as the NPD fact pages list it.
    /// </summary>
    public interface ICompanyReserve
    {
        string CompanyLongName { get; }
        string FieldName { get; }
        double RemainingOil { get; }
        double RemainingGas { get; }
        double RemainingNgl { get; }
        double RemainingCondensate { get; }
        double RemainingOilEquivalents { get; }
        DateTime OfficialEstimationDate { get; }
        double CompanyShare { get; }
        int NpdIdField { get; }
        int NpdIdCompany { get; }
        DateTime DateSync { get; }
    }
}
