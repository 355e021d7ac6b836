/*
 * Wellbore purpose values; Injection is 0 and so the default.
 */
namespace Dorvorio.Pres.MapObjects.Utils
{
    public enum WellborePurpose
    {
        Injection,
        NotAvailable,
        Observation,
        Pilot,
        Production,
        ShallowGas,
        Wildcat
    }
}
