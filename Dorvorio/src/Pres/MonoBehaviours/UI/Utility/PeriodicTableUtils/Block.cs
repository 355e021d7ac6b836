/*
 * Periodic table blocks, with None as the default zero value.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    public enum Block
    {
        None,
        S,
        D,
        P,
        F
    }
}
