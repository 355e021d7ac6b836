using System;

namespace Dorvorio.Shared.Models.Generic.LicensedAssets
{
    /// <summary>
    /// An interface to implement a licensee that represents a license partner of a ILicenced asset
    /// </summary>
    public interface ILicensee
    {
        /// <summary>
        /// The name of the operating company
        /// </summary>
        string CompanyName { get; }
        /// <summary>
        /// The percentage share of the company in the asset
        /// </summary>
        double CompanyShare { get; }
        /// <summary>
        /// The date when the share was first acquired
        /// </summary>
        DateTime FromDate { get; }
        /// <summary>
        /// The date when the share was last reported on, normally the same as the update date of the asset
        /// </summary>
        DateTime ToDate { get; }
    }
}
