/*
 * Keeps a fixed forest of wrapped nodes and answers filter queries over it without allocating, by
 * handing the top-level list, the caller's filter and a reused queue to TreeNodeUtility. Dispose
 * walks every wrapper depth-first and disposes each wrapped node that is IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorvorio.Pres.Clusters
{
    public class GridTree<TNode> : IFilterTree<TNode>, IDisposable where TNode : IGridTreeNode<TNode>
    {
        private readonly List<TreeNode> _topLevelNodes;
        private GridTree(List<TreeNode> topLevelNodes)
        {
            _topLevelNodes = topLevelNodes;
        }

        public bool FilterNodesNoAlloc(System.Func<TNode, int, bool> filter, bool includeBranchNodes, List<TNode> output)
        {
            if (_queueCache.Count > 0)
            {
                _queueCache.Clear(); // should never happen. But just to be safe.
            }
            // The queue and the output list both come from outside, so repeated calls reuse their
            // storage; this method does not clear the output list before the utility fills it.
            return TreeNodeUtility.FilterNodesNoAlloc(in _topLevelNodes, filter, includeBranchNodes, _queueCache, output);
        }
        
        /// <summary>
        /// Does not allocate.
        /// Calls Dispose() on all nodes that are IDisposable node-objects.
        /// </summary>
        public void Dispose()
        {
            foreach (var node in _topLevelNodes)
            {
                node.Dispose();
            }
        }
        
        /// <summary>
        /// Static, so one queue is shared by every GridTree with the same TNode; it is expected to
        /// be empty between calls.
        /// </summary>
        private static Queue<TreeNodeUtility.TreeNodeDepth<TreeNode, TNode>> _queueCache =
            new Queue<TreeNodeUtility.TreeNodeDepth<TreeNode, TNode>>();
        
        public class TreeNode : ITreeNode<TreeNode, TNode>, IDisposable
        {
            public TNode Node { get; }
            private TreeNode[] Children { get; }
            
            ICollection<TreeNode> ITreeNode<TreeNode, TNode>.Children => Children;
            

            public TreeNode(TNode node, IEnumerable<TreeNode> children)
            {
                Node = node;
                // A null children sequence stays null and marks a leaf; otherwise the children are
                // copied to an array once, at construction.
                Children = children?.ToArray();
            }

            public void Dispose()
            {
                if (Node is IDisposable disposableNode)
                {
                    disposableNode.Dispose();
                }

                if (Children == null)
                {
                    return;
                }
                foreach (var child in Children)
                {
                    child.Dispose();
                }
            }
        }
    }
}
