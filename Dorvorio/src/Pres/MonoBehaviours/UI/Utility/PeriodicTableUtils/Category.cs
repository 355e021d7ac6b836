/*
 * Periodic table element categories; AlkaliMetal is 0, so Unknown must be set explicitly.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    public enum Category
    {
        AlkaliMetal,
        AlkalineEarthMetal,
        TransitionMetal,
        BasicMetal,
        Metalloid,
        Nonmetal,
        Halogen,
        NobleGas,
        Lanthanide,
        Actinide,
        Unknown
    }
}
