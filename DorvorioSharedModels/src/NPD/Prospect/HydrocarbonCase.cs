/*
 * Hydrocarbon case of a prospect, where Oil, not NotSet, is the default zero value.
 */
namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public enum HydrocarbonCase
    {
        Oil,
        Gas,
        OilAndGas,
        Other,
        NotSet,
        C,
        LowCase
    }
}
