/*
 * Base for generic sequences: subclasses supply only the generic GetEnumerator, and the
 * non-generic IEnumerable call forwards to it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dorvorio.Pres.Utils.Collections
{
    public abstract class AbstractEnumerable<T> : IEnumerable<T>
    {
        public abstract IEnumerator<T> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
