/*
 * Tooltip content layout: plain text or rows.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip
{
    public enum TooltipDrawingType
    {
        Text,
        Rows
    }
}
