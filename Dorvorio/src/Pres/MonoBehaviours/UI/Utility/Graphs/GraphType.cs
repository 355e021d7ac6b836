/*
 * Graph kinds: pie, axis, range, image ranges and mixed.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    public enum GraphType
    {
        Pie,
        Axis,
        Range,
        ImageRanges,
        Mixed,
    }
}
