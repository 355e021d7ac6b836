/*
 * Self-referencing tree node holding a sub-node value and a mutable collection of same-typed
 * children.
 */
using System.Collections.Generic;

namespace Dorvorio.Pres.Clusters
{
    public interface ITreeNode<TTreeNode, TSubNode> where TTreeNode : ITreeNode<TTreeNode, TSubNode>
    {
        TSubNode Node { get; }

        ICollection<TTreeNode> Children { get; }
    }
}
