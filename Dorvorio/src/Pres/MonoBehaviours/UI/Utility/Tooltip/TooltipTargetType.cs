/*
 * What a tooltip anchors to: the pointer, a RectTransform, a screen position or a world position.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip
{
    public enum TooltipTargetType
    {
        Pointer,
        RectTransform,
        ScreenPosition,
        WorldPosition
    }
}
