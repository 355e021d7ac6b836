/*
 * Platform targeting options; All is 0 and so the default.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{
    public enum PlatformTarget
    {
        All,
        WindowsOnly,
        WebOnly,
        DevUatOnly
    }
}
