/*
 * Three sizes, Small through Large; Small is zero and the default.
 */
namespace Dorvorio.Core.Util
{
    public enum Size
    {
        Small,
        Medium,
        Large
    }
}
