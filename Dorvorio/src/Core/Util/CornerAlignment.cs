/*
 * Nine values: None, four edges, then four corners; None is the default.
 */
namespace Dorvorio.Core.Util
{
    public enum CornerAlignment
    {
        None,
        Top,
        Left,
        Right,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
