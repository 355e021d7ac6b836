/*
 * Range drawing style: filled or outlined.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    public enum RangeColoring
    {
        Fill,
        Outline
    }
}
