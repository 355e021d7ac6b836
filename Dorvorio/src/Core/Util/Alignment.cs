/*
 * Five alignment values; None comes first, so default(Alignment) is None.
 */
namespace Dorvorio.Core.Util
{
    public enum Alignment
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }
}
