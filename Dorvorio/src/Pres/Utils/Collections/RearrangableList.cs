using System;
using System.Collections;
using System.Collections.Generic;

namespace Dorvorio.Pres.Utils.Collections
{
    /// <summary>
    /// A list whose order the user can change. OnCollectionChanged fires when items are added or
    /// removed, OnOrderChanged when they are moved, and OnAnyChange on both.
    /// </summary>
    public class RearrangableList<T> : IEnumerable<T>
    {
        private readonly List<T> _items;

        public Action OnCollectionChanged;
        public Action OnOrderChanged;
        public Action OnAnyChange;
        public Action<T> OnAdded;
        public Action<T> OnRemoved;

        public int Count => _items.Count;
        public T this[int index] => _items[index];

        public RearrangableList() : this(Array.Empty<T>())
        {
        }

        public RearrangableList(IEnumerable<T> items)
        {
            _items = new List<T>(items);
        }

        public int IndexOf(T item) => _items.IndexOf(item);

        public void Add(T item, Order order) => Add(item, order == Order.First ? 0 : _items.Count);

        public void Add(T item, int index)
        {
            _items.Insert(index, item);
            OnAdded?.Invoke(item);
            CollectionChanged();
        }

        public bool Remove(T item)
        {
            if (!_items.Remove(item))
                return false;

            OnRemoved?.Invoke(item);
            CollectionChanged();
            return true;
        }

        /// <summary>
        /// Moves the item one place towards the start; the first item stays where it is.
        /// </summary>
        public void MoveUp(T item)
        {
            var index = IndexOf(item);
            if (index > 0) MoveItem(index, index - 1);
        }

        /// <summary>
        /// Moves the item one place towards the end; the last item stays where it is.
        /// </summary>
        public void MoveDown(T item)
        {
            var index = IndexOf(item);
            if (index >= 0 && index < _items.Count - 1) MoveItem(index, index + 1);
        }

        public void MoveItem(int fromIndex, int toIndex)
        {
            var item = _items[fromIndex];
            _items.RemoveAt(fromIndex);
            _items.Insert(toIndex, item);
            OnOrderChanged?.Invoke();
            OnAnyChange?.Invoke();
        }

        private void CollectionChanged()
        {
            OnCollectionChanged?.Invoke();
            OnAnyChange?.Invoke();
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
