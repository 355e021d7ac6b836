namespace Dorvorio.Models.NPD.Companies
{
    /// <summary>
    /// A company's share of the remaining reserves of one field, as the NPD fact pages list it.
    /// </summary>
    public interface ICompanyReserve
    {
        string FieldName { get; }
        double RemainingGas { get; }
        double RemainingNgl { get; }
        double CompanyShare { get; }
        int NpdIdField { get; }
        int NpdIdCompany { get; }
    }
}
