/*
 * Fraction aliases Ratio with the value 1, so Difference is 2.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Elements
{
    public enum RatioFormula
    {
        None,
        Ratio,
        Fraction = Ratio,
        Difference,
    }
}
