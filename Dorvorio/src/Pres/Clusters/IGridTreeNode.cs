/*
 * Self-referencing node contract with a 2D position, whose parent is built from child nodes at
 * given coordinates.
 */
using System.Collections.Generic;

namespace Dorvorio.Pres.Clusters
{
    public interface IGridTreeNode<TNode> where TNode : IGridTreeNode<TNode>
    {
        float X { get; }
        float Y { get; }

        TNode CreateParentNode(IEnumerable<TNode> childNodes, float x, float y);
    }
}
