/*
 * Exposes a mutable list of licensees for an object that carries licences.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Generic.LicensedAssets;

namespace Dorvorio.Pres.MapObjects.Utils
{
    public interface ILicenced
    {
        List<ILicensee> Licencees { get; }
    }
}
