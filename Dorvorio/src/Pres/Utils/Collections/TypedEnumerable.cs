using System.Collections;
using System.Collections.Generic;

namespace Dorvorio.Pres.Utils.Collections
{
    /// <summary>
    /// Base for classes that are a sequence of the items they were made from.
    /// </summary>
    public abstract class TypedEnumerable<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> _items;

        protected TypedEnumerable(IEnumerable<T> items)
        {
            _items = items;
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
