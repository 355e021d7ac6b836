using System;
using System.Collections.Generic;

namespace Dorvorio.Pres.Clusters
{
    /// <summary>
    /// Fills a list supplied by the caller, so no new collection is allocated per query.
    /// </summary>
    public interface IFilterTree<TNode>
    {
        /// <summary>
        /// Filter all (including branch nodes and nested branch nodes) nodes in the current tree
        /// using a filter function with lazy evaluation. 
        /// </summary>
        /// <param name="filter">The filter function. Returns true if the node should be included in the result.</param>
        bool FilterNodesNoAlloc(Func<TNode, int, bool> filter, bool includeBranchNodes, List<TNode> output);
    }
}
