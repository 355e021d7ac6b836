using System.Collections.Generic;

namespace Dorvorio.Pres.Clusters
{
    /// <summary>
    /// The generic type refers to itself, so a node only merges with nodes of its own type.
    /// </summary>
    public interface IClusterNode<TNode> where TNode : IClusterNode<TNode>
    {
        /// <summary>
        /// Determines if this node is within a given threshold of another node.
        /// </summary>
        /// <param name="node">Node to compare with.</param>
        /// <param name="threshold">Threshold to compare with.</param>
        bool IsWithinMergeThreshold(TNode node, float threshold);

        /// <summary>
        /// Creates a parent node for the given collection of nodes.
        /// </summary>
        /// <param name="nodes">Nodes that are merged into the new parent node.</param>
        TNode CreateParentNode(IEnumerable<TNode> nodes);
    }
}
