/*
 * Wellbore classification; Exploration is 0 and therefore the default value.
 */
namespace Dorvorio.Pres.MapObjects.Utils
{
    public enum WellboreType
    {
        Exploration,
        Development,
        Other,
        Unclassified
    }
}
