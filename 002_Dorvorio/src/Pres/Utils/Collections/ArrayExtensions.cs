using System;

namespace Dorvorio.Pres.Utils.Collections
{
    /// <summary>
    /// List-like lookups on arrays.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// The index of the first element equal to the item, or -1.
        /// </summary>
        public static int IndexOf<T>(this T[] array, T item) => Array.IndexOf(array, item);

        /// <summary>
        /// A new array holding the same elements.
        /// </summary>
        public static T[] CreateCopy<T>(this T[] array) => (T[]) array.Clone();
    }
}
