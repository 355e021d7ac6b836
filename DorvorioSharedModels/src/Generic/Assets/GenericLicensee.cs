/*
 * Records one company's share in a licence over a date range.
 */
using Newtonsoft.Json;
using System;

namespace Dorvorio.Shared.Models.Generic.Assets;

public class GenericLicensee : ILicensee
{
    /// <summary>
    /// Newtonsoft.Json uses this constructor when deserializing and matches its parameters to JSON
    /// properties by name; it needs to, because the properties have no setters.
    /// </summary>
    [JsonConstructor]
    public GenericLicensee(string companyName, double companyShare, DateTime fromDate, DateTime toDate)
    {
        CompanyName = companyName;
        CompanyShare = companyShare;
        FromDate = fromDate;
        ToDate = toDate;
    }

    /// <summary>
    /// When no dates are given, the range runs from DateTime.MinValue to DateTime.MaxValue, so it
    /// is open at both ends.
    /// </summary>
    public GenericLicensee(string companyName, double companyShare)
    {
        CompanyName = companyName;
        CompanyShare = companyShare;
        FromDate = DateTime.MinValue;
        ToDate = DateTime.MaxValue;
    }

    public string CompanyName { get; }
    public double CompanyShare { get; }
    public DateTime FromDate { get; }
    public DateTime ToDate { get; }
}
