using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Generic.LicensedAssets
{
    /// <summary>
    /// An interface to implement a licenced object like a field, a discovery or a facility
    /// </summary>
    public interface ILicenced
    {
        /// <summary>
        /// A list of licencees of type ILicensee
        /// </summary>
        List<ILicensee> Licensees { get; }
    }
}
