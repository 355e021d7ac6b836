/*
 * Calendar months with NotSet first, so the default value zero means no month and January is one.
 */
namespace Dorvorio.Shared.Models.Generic.Time
{
    public enum Month
    {
        NotSet,
        January,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
