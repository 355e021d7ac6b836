using System;
using Dorvorio.Core.Watchables;

namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// Determines the visibility of a cluster
    /// When a new bool condition is needed it should
    /// Be added under the cluster visibility
    /// In a forced or optional manner
    /// 
    /// At runtime reference should be made to the IsVisible
    /// not the conditions.
    /// </summary>
    public class ClusterVisibility : IDisposable
    {
        public readonly BoolWatchable IsVisible = new BoolWatchable();

        private Func<bool> _getVisibility;
        
        /// <summary>
        /// Computes the first value at once, so IsVisible is valid before any RefreshVisible call.
        /// </summary>
        public ClusterVisibility(Func<bool> getVisibilty)
        {
            _getVisibility = getVisibilty;

            RefreshVisible();
        }
        
        /// <summary>
        /// Call this whenever an input of the function changes; IsVisible does not track those
        /// inputs itself.
        /// </summary>
        public void RefreshVisible()
        {
            IsVisible.Value = _getVisibility.Invoke();
        }
        
        /// <summary>
        /// After Dispose the function is null, so RefreshVisible throws.
        /// </summary>
        public void Dispose()
        {
            IsVisible.RemoveAllListeners();
            _getVisibility = null;
        }
    }
}
