/*
 * Sticky positioning choices: top, following, or bottom.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Components.MapObjectList
{
    public enum StickyAlignment
    {
        Top,
        Follow,
        Bottom
    }
}
