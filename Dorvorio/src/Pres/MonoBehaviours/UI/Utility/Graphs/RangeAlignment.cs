/*
 * Range alignment, side or center; Side is the default.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    public enum RangeAlignment
    {
        Side,
        Center
    }
}
