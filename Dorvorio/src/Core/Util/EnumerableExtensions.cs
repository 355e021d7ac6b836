/*
 * Merges two sequences into one by alternating their elements.
 */
using System.Collections.Generic;

namespace Dorvorio.Core.Util
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> Interleave<T>(this IEnumerable<T> a, IEnumerable<T> b)
        {
            using var enumerator1 = a.GetEnumerator();
            using var enumerator2 = b.GetEnumerator();

            // Stops as soon as either sequence ends and drops any leftovers, so [1,2,3] with
            // [10,20] yields 1,10,2,20. When a runs out first, b is not advanced.
            while (enumerator1.MoveNext() && enumerator2.MoveNext())
            {
                yield return enumerator1.Current;
                yield return enumerator2.Current;
            }
        }
    }
}
