/*
 * Five label kinds; Icon is zero and therefore the default value.
 */
namespace Dorvorio.Core.Util
{
    public enum LabelPairType
    {
        Icon,
        Color,
        Content,
        Group,
        Separator
    }
}
