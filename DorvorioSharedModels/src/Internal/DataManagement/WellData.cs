/*
 * Kinds of well data, where Wellpath is the default zero value.
 */
namespace Dorvorio.Shared.Models.Internal.DataManagement
{
    public enum WellData
    {
        Wellpath,
        Welltop,
        Cpi,
        Cuttings
    }
}
