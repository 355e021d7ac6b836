/*
 * Builds a multi-level cluster tree by greedy merging, then answers filtered breadth-first queries
 * over it. For each threshold in order, ClusterNodes repeatedly finds the largest group of nodes
 * within that threshold of one centre node, replaces the group with a parent node created from the
 * centre, and stops when no pair is close enough. New parents join the pool only after the
 * threshold's pass ends. The search for the largest group is split across threads, each striding
 * over the centres. TreeNodeUtility walks the finished tree level by level, skipping the subtree
 * of any node that fails the filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorvorio.Pres.Clusters
{
    // @formatter:off
    public class HierarchyCluster<TNode> : IFilterTree<TNode> where TNode : IClusterNode<TNode>
    {
        private readonly List<HierarchyNode> _topLevelNodes;
        /// <summary>
        /// Static, so one queue is shared by every instance with the same TNode and reused to avoid
        /// allocations.
        /// </summary>
        private static readonly Queue<TreeNodeUtility.TreeNodeDepth<HierarchyNode, TNode>> _queueCache = new Queue<TreeNodeUtility.TreeNodeDepth<HierarchyNode, TNode>>();

        private HierarchyCluster(List<HierarchyNode> topLevelNodes)
        {
            _topLevelNodes = topLevelNodes;
        }

        public IEnumerable<TNode> GetNodes(int depth)
        {
            IEnumerable<HierarchyNode> level = _topLevelNodes;
            // Each step descends one level, and a leaf has null Children and stands in for itself.
            // For example, with one top node P over leaves A and B, depth 1 yields A and B, and
            // depth 2 yields A and B again.
            for(int i = 0; i < depth; i++) level = level.SelectMany(x => x.Children ?? new[]{x});
            return level.Select(x => x.Node);
        }

        public static HierarchyCluster<TNode> Create(IEnumerable<TNode> leafNodes, IEnumerable<float> mergeThresholds, int threadCount, CancellationToken cancellationToken)
            => new HierarchyCluster<TNode>(ClusterNodes(leafNodes, mergeThresholds, threadCount, cancellationToken));

        private static List<HierarchyNode> ClusterNodes(IEnumerable<TNode> leafNodes, IEnumerable<float> mergeThresholds, int threadCount, CancellationToken cancellationToken)
        {
            // Leaves start with null children.
            List<HierarchyNode> clusteredNodes = leafNodes.Select(x => new HierarchyNode(x, default)).ToList();

            foreach(float mergeThreshold in mergeThresholds)
            {
                List<HierarchyNode> newMergedNodes = new List<HierarchyNode>();
                while(true)
                {
                    List<HierarchyNode> nodesToMerge = GetNodesToMerge(clusteredNodes, mergeThreshold, threadCount);
                    // An empty list means no node has any neighbour within the threshold.
                    if(nodesToMerge.Count == 0) break;

                    // GetNodesToMerge appends the centre node last, so the centre's TNode creates
                    // the parent.
                    HierarchyNode nodeToMergeOnto = nodesToMerge.Last();

                    // Checked once per merge, after the search, so cancellation takes effect only
                    // after the current parallel search has finished.
                    if(cancellationToken.IsCancellationRequested)
                        throw new OperationCanceledException();

                    HierarchyNode mergedIntoNode = new HierarchyNode(nodeToMergeOnto.Node.CreateParentNode(nodesToMerge.Select(x => x.Node)), nodesToMerge);
                    foreach(HierarchyNode nodeToMerge in nodesToMerge) nodeToMerge.Parent = mergedIntoNode;

                    newMergedNodes.Add(mergedIntoNode);
                    // HierarchyNode does not override equality, so Except removes the merged nodes
                    // by reference and they can't be picked again in this pass.
                    clusteredNodes = clusteredNodes.Except(nodesToMerge).ToList();
                }
                // Parents built in this pass become merge candidates only for the next threshold.
                clusteredNodes.AddRange(newMergedNodes);
            }
            return clusteredNodes;
        }

        private static List<HierarchyNode> GetNodesToMerge(List<HierarchyNode> mergeCandidates, float mergeThreshold, int threadCount)
        {
            // threadCount - 1 background tasks plus the calling thread each scan every
            // threadCount-th centre. threadCount must be at least 1, or the array size is
            // negative.
            Task<List<HierarchyNode>>[] tasks = new Task<List<HierarchyNode>>[threadCount - 1];
            for(int i = 1; i < threadCount; i++)
            {
                int offset = i;
                Task<List<HierarchyNode>> task = Task.Run(() => GetNodesToMerge(mergeCandidates, mergeThreshold, offset, threadCount));
                tasks[i - 1] = task;
            }

            List<HierarchyNode> maxList = GetNodesToMerge(mergeCandidates, mergeThreshold, 0, threadCount);

            Task.WaitAll(tasks);
            foreach(Task<List<HierarchyNode>> task in tasks)
            {
                List<HierarchyNode> list = task.Result;
                // Only a strictly larger list wins, so on a tie the calling thread's result
                // (offset 0) is kept, and after it the lower task offsets.
                if(list.Count > maxList.Count) maxList = list;
            }
            return maxList;
        }

        /// <summary>
        /// Scans the centres i = offset, offset + threadCount, and so on; for example, offset 1
        /// with 3 threads checks centres 1, 4, 7. For each centre it gathers every other candidate
        /// within the threshold and keeps the biggest group, swapping the two lists so they are
        /// reused rather than reallocated.
        /// </summary>
        private static List<HierarchyNode> GetNodesToMerge(List<HierarchyNode> mergeCandidates, float mergeThreshold, int offset, int threadCount)
        {
            HierarchyNode nodeWithMostMerges = null;
            List<HierarchyNode> maxCluster = new List<HierarchyNode>();
            List<HierarchyNode> curCluster = new List<HierarchyNode>();
            for(int i = offset; i < mergeCandidates.Count; i+=threadCount)
            {
                HierarchyNode nodeToMergeOnto = mergeCandidates[i];
                for(int j = 0; j < mergeCandidates.Count; j++)
                {
                    if(i == j) continue;

                    HierarchyNode candidateToMerge = mergeCandidates[j];
                    if(nodeToMergeOnto.Node.IsWithinMergeThreshold(candidateToMerge.Node, mergeThreshold))
                    {
                        curCluster.Add(candidateToMerge);
                    }
                }
                // The strict comparison keeps the first centre found among groups of equal size.
                if(curCluster.Count > maxCluster.Count)
                {
                    List<HierarchyNode> temp = maxCluster;
                    maxCluster = curCluster;
                    curCluster = temp;
                    nodeWithMostMerges = nodeToMergeOnto;
                }
                curCluster.Clear();
            }
            // The centre is added only when it has at least one neighbour. A returned list
            // therefore holds either no nodes or at least two, with the centre last.
            if(maxCluster.Count != 0) maxCluster.Add(nodeWithMostMerges);
            return maxCluster;
        }

        public IEnumerable<TNode> FilterNodes(Predicate<TNode> filter, bool includeBranchNodes)
            => TreeNodeUtility.FilterNodes(_topLevelNodes, filter, includeBranchNodes);

        public IEnumerable<TNode> FilterNodes(Func<TNode, int, bool> filter, bool includeBranchNodes)
            => TreeNodeUtility.FilterNodes(_topLevelNodes, filter, includeBranchNodes);

        public bool FilterNodesNoAlloc(Func<TNode, int, bool> filter, bool includeBranchNodes, List<TNode> output)
        {
            if(_queueCache.Count > 0) _queueCache.Clear();
            // The utility clears both the queue and the output again itself.
            return TreeNodeUtility.FilterNodesNoAlloc(in _topLevelNodes, filter, includeBranchNodes, _queueCache, output);
        }

        private class HierarchyNode : ITreeNode<HierarchyNode, TNode>
        {
            public TNode Node { get; }
            public HierarchyNode[] Children { get; }
            ICollection<HierarchyNode> ITreeNode<HierarchyNode, TNode>.Children => Children;
            /// <summary>
            /// Set by ClusterNodes once the parent is built; top-level nodes keep null.
            /// </summary>
            public HierarchyNode Parent { get; set; }
            
            public HierarchyNode(TNode node, IEnumerable<HierarchyNode> children)
            {
                Node = node;
                Children = children?.ToArray();
            }
        }
    }

    // @formatter:on
    public static class TreeNodeUtility
    {
        /// <summary>
        /// Pairs a tree node with its depth, so the no-alloc walk queues structs instead of Tuple
        /// objects.
        /// </summary>
        public struct TreeNodeDepth<TTreeNode, TSubNode> where TTreeNode : ITreeNode<TTreeNode, TSubNode>
        {
            public TTreeNode Node;
            public int Depth;
        }

        /// <summary>
        /// Usually, take a collection as an enumerable as parameter, not an IEnumerable, but since we immediately map it to a queue, it is sufficient.
        /// If we wanted to be use a stack, that wouldn't apply and please be sure to copy it to a list or array.
        /// </summary>
        public static IEnumerable<TSubNode> FilterNodes<TTreeNode, TSubNode>(IEnumerable<TTreeNode> topLevelNodes, Predicate<TSubNode> filter, bool includeBranchNodes) where TTreeNode : ITreeNode<TTreeNode, TSubNode>
        {
            // Only top-level nodes that pass the filter are queued; a failing node's whole subtree
            // is skipped.
            Queue<TTreeNode> nodes = new Queue<TTreeNode>(topLevelNodes.Where(x => filter(x.Node)));

            while(nodes.Count > 0)
            {
                TTreeNode node = nodes.Dequeue();
                // A leaf is yielded as soon as it is dequeued, because it already passed the
                // filter when it was queued.
                if(node.Children == null || node.Children.Count == 0)
                {
                    yield return node.Node;
                    continue;
                }

                bool anyChildrenAdded = false;
                foreach(TTreeNode child in node.Children.Where(x => filter(x.Node)))
                {
                    nodes.Enqueue(child);
                    anyChildrenAdded = true;
                }

                // A branch whose children all fail is yielded only when includeBranchNodes is set.
                // A branch with passing children is never yielded itself, only its descendants
                // are.
                if(!anyChildrenAdded && includeBranchNodes) yield return node.Node;
            }
        }

        public static bool FilterNodesNoAlloc<TTreeNode, TSubNode>(in List<TTreeNode> topLevelNodes, Func<TSubNode, int, bool> filter, bool includeBranchNodes, Queue<TreeNodeDepth<TTreeNode, TSubNode>> queueCache, List<TSubNode> output) where TTreeNode : ITreeNode<TTreeNode, TSubNode>
        {
            // Returns false without touching anything if either collection is null.
            if(output == null || queueCache == null) return false;
            if(queueCache.Count > 0) queueCache.Clear();
            if(output.Count > 0) output.Clear();

            foreach(TTreeNode topLevelNode in topLevelNodes)
            {
                if(filter(topLevelNode.Node, 0))
                {
                    queueCache.Enqueue(new TreeNodeDepth<TTreeNode, TSubNode> { Node = topLevelNode, Depth = 0 });
                }
            }
            while(queueCache.Count > 0)
            {
                TreeNodeDepth<TTreeNode, TSubNode> tuple = queueCache.Dequeue();
                if(tuple.Node.Children == null || tuple.Node.Children.Count == 0)
                {
                    output.Add(tuple.Node.Node);
                    continue;
                }
                
                // Each child is tested with its own depth, counting top-level nodes as 0; for
                // example, grandchildren of a top node get depth 2.
                int depth = tuple.Depth + 1;

                bool anyChildrenAdded = false;
                foreach(TTreeNode child in tuple.Node.Children)
                {
                    if(filter(child.Node, depth))
                    {
                        queueCache.Enqueue(new TreeNodeDepth<TTreeNode, TSubNode> { Node = child, Depth = depth });
                        anyChildrenAdded = true;
                    }
                }

                if(!anyChildrenAdded && includeBranchNodes) output.Add(tuple.Node.Node);
            }

            return true;
        }

        public static IEnumerable<TSubNode> FilterNodes<TTreeNode, TSubNode>(IEnumerable<TTreeNode> topLevelNodes, Func<TSubNode, int, bool> filter, bool includeBranchNodes) where TTreeNode : ITreeNode<TTreeNode, TSubNode>
        {
            // Same walk as the predicate overload, with each node's depth carried in the queue.
            IEnumerable<Tuple<TTreeNode, int>> topLevelNodesWithDepth = topLevelNodes.Where(x => filter(x.Node, 0)).Select(x => new Tuple<TTreeNode, int>(x, 0));
            Queue<Tuple<TTreeNode, int>> nodeQueue = new Queue<Tuple<TTreeNode, int>>(topLevelNodesWithDepth);

            while(nodeQueue.Count > 0)
            {
                (TTreeNode node, int depth) = nodeQueue.Dequeue();
                if(node.Children == null || node.Children.Count == 0)
                {
                    yield return node.Node;
                    continue;
                }
                int childDepth = depth + 1;

                bool anyChildrenAdded = false;
                foreach(TTreeNode child in node.Children.Where(x => filter(x.Node, childDepth)))
                {
                    nodeQueue.Enqueue(new Tuple<TTreeNode, int>(child, childDepth));
                    anyChildrenAdded = true;
                }

                if(!anyChildrenAdded && includeBranchNodes) yield return node.Node;
            }
        }
    }
}
