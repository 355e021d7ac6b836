using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;

namespace Dorvorio.Pres.Utils.Collections
{
    /// <summary>
    /// List that tells its listeners about changes made through its own Add, AddRange, Remove,
    /// RemoveRange, Clear and ReplaceAllWith. OnAdded and OnRemoved run per item, then
    /// OnValueChanged runs once per call that changed the list. Changes made through the List
    /// base type (Insert, indexer, list extensions) notify nobody.
    /// </summary>
    public class WatchableList<T> : List<T>, IWatchable
    {
        public Action<T> OnAdded { get; set; }
        public Action<T> OnRemoved { get; set; }
        public Action OnValueChanged { get; set; }

        public bool HasContent => Count > 0;

        public WatchableList()
        {
        }

        public WatchableList(IEnumerable<T> items) : base(items ?? Enumerable.Empty<T>())
        {
        }

        public WatchableList(Action<T> onAdded, Action<T> onRemoved)
        {
            OnAdded = onAdded;
            OnRemoved = onRemoved;
        }

        public new void Add(T item)
        {
            base.Add(item);
            OnAdded?.Invoke(item);
            OnValueChanged?.Invoke();
        }

        public new void AddRange(IEnumerable<T> items)
        {
            var added = items.ToArray();
            if (added.Length == 0)
                return;

            base.AddRange(added);
            foreach (var item in added)
                OnAdded?.Invoke(item);
            OnValueChanged?.Invoke();
        }

        public new bool Remove(T item)
        {
            if (!base.Remove(item))
                return false;

            OnRemoved?.Invoke(item);
            OnValueChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// Removes each given item that is in the list; notifies once if any was removed.
        /// </summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            var removed = items.ToArray().Where(base.Remove).ToArray();
            if (removed.Length == 0)
                return;

            foreach (var item in removed)
                OnRemoved?.Invoke(item);
            OnValueChanged?.Invoke();
        }

        public new void Clear()
        {
            if (Count == 0)
                return;

            var removed = ToArray();
            base.Clear();
            foreach (var item in removed)
                OnRemoved?.Invoke(item);
            OnValueChanged?.Invoke();
        }

        /// <summary>
        /// Replaces the whole content; with sortList the new items are put in their default order
        /// first.
        /// </summary>
        public void ReplaceAllWith(IEnumerable<T> items, bool sortList = false)
        {
            var newItems = items.ToArray();
            if (sortList)
                Array.Sort(newItems);
            var removed = ToArray();
            base.Clear();
            base.AddRange(newItems);

            foreach (var item in removed)
                OnRemoved?.Invoke(item);
            foreach (var item in newItems)
                OnAdded?.Invoke(item);
            OnValueChanged?.Invoke();
        }

        public void RemoveAllListeners()
        {
            OnAdded = null;
            OnRemoved = null;
            OnValueChanged = null;
        }
    }
}
