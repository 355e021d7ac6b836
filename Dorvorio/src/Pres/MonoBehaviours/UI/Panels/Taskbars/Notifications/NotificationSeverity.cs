/*
 * Severity levels stored in a byte, rising from Info at 0 to Fatal at 4.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.Notifications
{
    public enum NotificationSeverity : byte
    {
        Info = 0,
        Success,
        Warn,
        Error,
        Fatal
    }
}
