/*
 * Hydrocarbon case of a prospect; the default value 0 is Oil, not NotSet.
 */
namespace Dorvorio.Shared.Models.NOD.Prospect;

public enum HydrocarbonCase
{
    Oil,
    Gas,
    OilAndGas,
    Other,
    NotSet
}
