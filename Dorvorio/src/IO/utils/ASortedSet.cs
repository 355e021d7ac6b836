/*
 * Keeps a set of distinct strings in a list and sorts it lazily. Adding clears the sorted flag,
 * and the first read through the indexer, ToArray or enumeration sorts once. Sorting uses the
 * default string order, or NumericStringComparer when the set was built for numeric data. Count
 * never triggers a sort.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dorvorio.IO.utils
{
    public class ASortedSet : IEnumerable<string>
    {
        private readonly List<string> _items;
        private bool _isSorted;
        private readonly bool _isNumericalData;

        public ASortedSet()
        {
            _items = new List<string>();
            _isSorted = false;
            _isNumericalData = false;
        }

        public ASortedSet (bool isNumericData)
        {
            _items = new List<string>();
            _isSorted = false;
            _isNumericalData = isNumericData;
        }
        
        public void Add(string s)
        {
            // Contains is a linear scan, so each add takes time proportional to the count.
            // Duplicates are ignored without any signal.
            if (!_items.Contains(s))
            {
                _items.Add(s);
                _isSorted = false;
            }
        }

        public string this[int index]
        {
            get
            {
                if(!_isSorted)
                    Sort();
                return _items[index];
            }

            set
            {
                if (!_items.Contains(value))
                {
                    _items.Add(value);
                    _isSorted = false;
                }
            }
        }
        
        public string[] ToArray()
        {
            if(!_isSorted)
                Sort();
            return _items.ToArray();
        }

        public IEnumerator<string> GetEnumerator()
        {
            if(!_isSorted)
                Sort();

            // This returns the list's own enumerator, so adding a new item during enumeration
            // makes the next MoveNext throw.
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Sort()
        {
            if (!_isNumericalData)
            {
                _items.Sort();
            }
            else
            {
                _items.Sort(new NumericStringComparer());
            }
            _isSorted = true;
        }

        public int Count => _items.Count;
    }
}
