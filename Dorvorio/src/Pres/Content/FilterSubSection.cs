/*
 * Holds a named group of filters for one DataType and turns the group's state into two watchables.
 * IsValid is true while the group holds at least one filter. IsLoading is true while any of its
 * filters is loading. A filter leaves the group when it raises OnDeleting, and both flags are then
 * recomputed. Dispose only drops the listeners on those two watchables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Watchables;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.Content
{
    public class FilterSubSection : IDisposable
    {
        public string Name { get; }
        public Guid Id { get; }
        public DataType DataType { get; }
        public readonly BoolWatchable IsValid = new BoolWatchable();
        public readonly List<IFilterModel> Filters = new List<IFilterModel>();

        private Action<bool> _isFilterDeleted;
        public readonly BoolWatchable IsLoading = new BoolWatchable();

        public FilterSubSection(string name, Guid id, DataType dataType)
        {
            Name = name;
            Id = id;
            DataType = dataType;
        }

        internal void AddFilter(IFilterModel filter)
        {
            Filters.Add(filter);
            filter.IsLoading.OnValueChanged += RefreshIsLoading;
            // The filter removes itself from this group when it is deleted, so callers do not
            // remove filters by hand.
            filter.OnDeleting += () => RemoveFilter(filter);
            
            EvaluateSubSection();
        }

        private void RemoveFilter(IFilterModel filter)
        {
            Filters.Remove(filter);
            filter.IsLoading.OnValueChanged -= RefreshIsLoading;
            // Recomputed after the filter is unsubscribed, so a removed filter that was still
            // loading no longer keeps IsLoading true.
            RefreshIsLoading();
            
            EvaluateSubSection();
        }

        private void RefreshIsLoading()
        {
            IsLoading.Value = Filters.Any(f => f.IsLoading);
        }

        private void EvaluateSubSection()
        {
            // For example, removing the only filter makes the count 0 and sets IsValid to false.
            IsValid.Value = Filters.Count >= 1;
        }

        public void Dispose()
        {
            IsValid.RemoveAllListeners();
            IsLoading.RemoveAllListeners();
        }
    }
}
