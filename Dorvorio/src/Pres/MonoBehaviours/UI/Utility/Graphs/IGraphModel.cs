/*
 * Graph model with a type, a settable name and a flag for whether it has data.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    public interface IGraphModel
    {
        GraphType GraphType { get; }
        string Name { set; get; }
        bool HasData { get; }
    }
}
