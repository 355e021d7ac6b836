using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.Map.Content;

namespace Dorvorio.Pres.Utils.Collections
{
	public static class ListExtensions
	{
		/// <summary>
		///     Removes an item from a list. But before doing so, it exchanges the last item in the list with the item to remove
		///     for performance boost.
		///     Use this only if the order of the items within the list is not important!
		/// </summary>
		public static bool SwapRemove<T>(this IList<T> list, T item)
		{
			// Only the first occurrence is removed.
			var index = list.IndexOf(item);
			if (index == -1)
				return false;

			var lastIndex = list.Count - 1;
			if (lastIndex != index)
			{
				var temp = list[lastIndex];
				list[lastIndex] = item;
				list[index] = temp;
			}

			// Removing at the end avoids shifting the other elements. The former last element now
			// sits at the removed item's index.
			list.RemoveAt(lastIndex);
			return true;
		}

		/// <summary>
		///     Removes an item from a list. But before doing so, it exchanges the last item in the list with the item to remove
		///     for performance boost.
		///     Use this only if the order of the items within the list is not important!
		/// </summary>
		public static bool SwapRemove<T>(this List<T> list, int index)
		{
			// An out-of-range index returns false rather than throwing.
			if (index < 0 || index >= list.Count)
				return false;

			var lastIndex = list.Count - 1;

			if (lastIndex != index)
				list[index] = list[lastIndex];

			list.RemoveAt(lastIndex);
			return true;
		}

		public static void Swap<T>(this IList<T> list, int index1, int index2)
		{
			var temp = list[index1];
			list[index1] = list[index2];
			list[index2] = temp;
		}

		public static void Swap<T>(this T[] array, int index1, int index2)
		{
			var temp = array[index1];
			array[index1] = array[index2];
			array[index2] = temp;
		}

#if !NET6_0_OR_GREATER
		public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source,
			Func<TSource, TKey> keySelector)
		{
			HashSet<TKey> seenKeys = new HashSet<TKey>();
			foreach (var element in source)
			{
				if (seenKeys.Add(keySelector(element)))
				{
					yield return element;
				}
			}
		}
#endif

		/// <summary>
		///     Returns new IEnumerable from the source IEnumerable containing maxiumum of 'count' last values.
		///     (Equivalent of Take(-x) in Python)
		///     If the source collection has less than x values, returns all of it.
		/// </summary>
		public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> list, int count)
		{
			// Materialised once so counting and skipping do not enumerate the source twice.
			var safeEnumerable = list as T[] ?? list.ToArray();
			// Example: 5 items with count 2 skip 3 and yield the last 2. A count larger than the
			// size yields everything.
			return safeEnumerable.Skip(Math.Max(0, safeEnumerable.Count() - count));
		}

		/// <summary>
		///     True if both of the lists are the same in all dimensions - they're the same size and contain the exact same items.
		///     Not suited for big collections.
		/// </summary>
		public static bool EqualsCollection<T>(this IEnumerable<T> list, IEnumerable<T> otherList)
		{
			// Are both null?
			if (list is null && otherList is null)
				return true;

			// Is one null?
			if (list is null || otherList is null)
				return false;

			// Only length and membership are compared, not order or repeat counts: [a, a, b] and
			// [a, b, b] compare equal. Cost grows with the square of the size.
			var listArr = list as T[] ?? list.ToArray();
			var otherListArr = otherList as T[] ?? otherList.ToArray();

			if (listArr.Length != otherListArr.Length)
				return false;

			foreach (var item in listArr)
			{
				if (!otherListArr.Contains(item))
					return false;
			}

			return true;
		}

		public static void InsertFirst<T>(this List<T> list, T item) => list.Insert(0, item);

		public static void AddAlphabetically<T>(this List<T> list, T item) => list.AddRangeAlphabetically(new[] { item });

		/// <summary>
		/// Assumes the list is already sorted by the default comparer. Items are inserted one by
		/// one, so each later item is placed among the earlier ones.
		/// </summary>
		public static void AddRangeAlphabetically<T>(this List<T> list, IEnumerable<T> items)
		{
			int GetIndex(T item)
			{
				try
				{
					var index = list.BinarySearch(item);
					// A negative BinarySearch result is the complement of the insertion point.
					if (index < 0)
						index = ~index;

					return index;
				}
				catch (Exception)
				{
					// If comparison throws, for example when T has no default ordering, the item
					// goes to the front.
					return 0;
				}
			}

			foreach (var item in items)
				list.Insert(GetIndex(item), item);
		}

		public static T GetFirst<T>(this T[] array) => array[0];

		public static T GetFirst<T>(this List<T> list) => list[0];

		public static T GetLast<T>(this T[] array) => array[array.Length - 1];

		public static T GetLast<T>(this List<T> list) => list[list.Count - 1];

		/// <summary>
		/// Elements must be non-null, since Equals is called on each.
		/// </summary>
		public static int GetIndex<T>(this T[] array, T item)
		{
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Equals(item))
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Rotates left by newStartIndex. Example: [a, b, c, d] with 1 gives [b, c, d, a].
		/// newStartIndex must be between 0 and the length.
		/// </summary>
		public static T[] ShiftArray<T>(this T[] array, int newStartIndex)
		{
			var length = array.Length;
			var newArray = new T[length];
			for (var i = 0; i < length; i++)
			{
				var curToRetrieve = i + newStartIndex;
				if (curToRetrieve > length - 1)
					curToRetrieve -= length;
				newArray[i] = array[curToRetrieve];
			}

			return newArray;
		}

		/// <summary>
		///     Null/empty friendly method to determine if a collection has any content.
		/// </summary>
		public static bool HasContent<T>(this T[] array) => array != null && array.Length != 0;

		/// <summary>
		///     Null/empty friendly method to determine if a collection has any content.
		/// </summary>
		public static bool HasContent<T>(this List<T> list) => list != null && list.Count > 0;

		/// <summary>
		///     Null/empty friendly method to determine if a collection has any content.
		/// </summary>
		public static bool HasAny<T>(this IEnumerable<T> collection) => collection != null && collection.Any();

		/// <summary>
		///     Null/empty friendly method to determine if a collection has any content.
		/// </summary>
		public static bool HasAny<T>(this IEnumerable<T> collection, T item) => collection != null && collection.Contains(item);

		/// <summary>
		///     Null/empty friendly method to determine if a collection has any content.
		/// </summary>
		public static bool HasAny<T>(this IEnumerable<T> collection, Func<T, bool> condition) => collection != null && collection.Any(condition);

		/// <summary>
		/// Items are read after clearing, so passing an enumeration over this same list yields
		/// nothing.
		/// </summary>
		public static void ReplaceAll<T>(this List<T> list, IEnumerable<T> items)
		{
			list.Clear();
			list.AddRange(items);
		}

		/// <summary>
		/// Calls remove for current items missing from source, sync for items kept, then add for
		/// new ones. Null collections count as empty. Returns true if anything was added or
		/// removed.
		/// </summary>
		public static bool SyncCollection<T>(this IEnumerable<T> source, IEnumerable<T> currentCollection, Action<T> add, Action<T> remove,
			Action<T> sync = null)
		{
			var currentArr = (currentCollection as T[]) ?? (currentCollection != null ? currentCollection.ToArray() : Array.Empty<T>());
			var newArr = (source as T[]) ?? (source != null ? source.ToArray() : Array.Empty<T>());
			var collectionChanged = false;

			foreach (var s in currentArr)
				if (!newArr.Contains(s))
				{
					remove(s);
					collectionChanged = true;
				}
				else
				{
					sync?.Invoke(s);
				}

			// Except also drops repeats, so each new item is added once.
			foreach (var s in newArr.Except(currentArr))
			{
				add(s);
				collectionChanged = true;
			}

			return collectionChanged;
		}

		public static void ReturnToPool<T>(this IEnumerable<T> list, Pool<T> pool)
		{
			if (list is null || pool == null)
				return;
			
			foreach (var item in list)
				pool.Return(item);
		}

		public static void ReturnToPoolAndClear<T>(this List<T> list, Pool<T> pool)
		{
			if (list is null || pool == null)
				return;
			
			// Items are returned to the pool before the collection is cleared so none are lost.
			list.ReturnToPool(pool);
			list.Clear();
		}

		public static void ReturnToPoolAndClear<T>(this HashSet<T> list, Pool<T> pool)
		{
			if (list is null || pool == null)
				return;
			
			list.ReturnToPool(pool);
			list.Clear();
		}
	}
}
