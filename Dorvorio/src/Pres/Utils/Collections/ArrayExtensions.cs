/*
 * Array helpers for copying all or part of an array, building one from an index function, and
 * filling an array or list from a sequence of known size.
 */
using System;
using System.Collections.Generic;

namespace Dorvorio.Pres.Utils.Collections
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// The index of the first element equal to the item, or -1.
		/// </summary>
		public static int IndexOf<T>(this T[] array, T item) => Array.IndexOf(array, item);

		public static T[] CreateCopy<T>(this T[] arrayToCopy)
		{
			var length = arrayToCopy.Length;
			var o = new T[length];
			Array.Copy(arrayToCopy, o, length);
			return o;
		}

		/// <summary>
		/// Copies length elements starting at startIndex into a new array; Array.Copy throws if
		/// that range runs past the end of the source.
		/// </summary>
		public static T[] CreateCopy<T>(this T[] arrayToCopy, int startIndex, int length)
		{
			var o = new T[length];
			Array.Copy(arrayToCopy, startIndex, o, 0, length);
			return o;
		}

		public static T[] Create<T>(int length, Func<int, T> itemSelector)
		{
			var result = new T[length];

			for (var i = 0; i < result.Length; i++)
				result[i] = itemSelector(i);

			return result;
		}

		/// <summary>
		/// count fixes the array size. A sequence with fewer items leaves trailing default values,
		/// and one with more throws IndexOutOfRangeException once index reaches count.
		/// </summary>
		public static T[] ToArray<T>(this IEnumerable<T> source, int count)
		{
			if (source is null)
				throw new ArgumentNullException(nameof(source));
			if (count < 0)
				throw new ArgumentOutOfRangeException(nameof(count));

			var array = new T[count];

			var index = 0;
			foreach (var item in source)
				array[index++] = item;

			return array;
		}

		/// <summary>
		/// Here count only sets the starting capacity, so the list holds exactly the items of
		/// source whatever count is.
		/// </summary>
		public static List<T> ToList<T>(this IEnumerable<T> source, int count)
		{
			if (source is null)
				throw new ArgumentNullException(nameof(source));
			if (count < 0)
				throw new ArgumentOutOfRangeException(nameof(count));

			var list = new List<T>(count);

			foreach (var item in source)
				list.Add(item);

			return list;
		}
	}
}
