/*
 * Wellbore status values; NotSet is listed last, so the default zero value is Closed.
 */
namespace Dorvorio.Pres.MapObjects.Utils
{
    public enum WellboreStatus
    {
        Closed,
        Drilling,
        Junked,
        OnlineOperational,
        PAndA,
        Plugged,
        Predrilled,
        Suspended,
        WillNeverBeDrilled,

        NotSet
    }
}
