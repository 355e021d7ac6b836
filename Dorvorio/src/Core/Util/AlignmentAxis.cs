/*
 * Two axes; Horizontal is zero and therefore the default value.
 */
namespace Dorvorio.Core.Util
{
    public enum AlignmentAxis
    {
        Horizontal,
        Vertical
    }
}
