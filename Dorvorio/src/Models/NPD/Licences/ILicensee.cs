/*
 * Read-only licensee entry: company, its share, and the period it held it.
 */
using System;

namespace Dorvorio.Models.NPD.Licences
{
    public interface ILicensee
    {
        string CompanyName { get; }
        double CompanyShare { get; }
        DateTime FromDate { get; }
        DateTime ToDate { get; }
    }
}
