/*
 * Explicit values 0 to 12 fix the number of each map tool kind, and Idle is 0, so it is the
 * default.
 */
namespace Dorvorio.Pres.Input.Tools
{
    public enum ToolType
    {
        Idle = 0,
        SelectBox = 1,
        SelectLasso = 2,
        SelectRadius = 3,
        Tag = 4,
        DragDraw = 5,
        ClickDraw = 6,
        Ruler = 7,
        Radius = 8,
        AutoRadius = 9,
        Eraser = 10,
        Label = 11,
        Comment = 12
    }
}
