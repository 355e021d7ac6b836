/*
 * Adds a key-based set difference and min/max range helpers over float and double sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Pres.Utils.Collections
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Runs lazily, so second is read when enumeration starts. An item of first is yielded only
		/// when its key is absent from second and no earlier item had that key, since each key then
		/// joins seen.
		/// </summary>
		public static IEnumerable<TFirst> Except<TFirst, TSecond>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond> selector)
		{
			var seen = new HashSet<TSecond>();
			foreach (var item in second)
			{
				seen.Add(item);
			}
			foreach (var item in first)
			{
				if (seen.Add(selector(item)))
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Min and Max each throw on an empty sequence. The bounds only narrow the range: values -5
		/// and 3 with minValue 0 give 0 and 3.
		/// </summary>
		public static FloatRange ValueRange(this IEnumerable<float> values, float minValue = float.MinValue, float maxValue = float.MaxValue) =>
			new FloatRange(
				Math.Max(minValue, values.Min()),
				Math.Min(maxValue, values.Max())
			);

		public static FloatRange ValueRange(this IEnumerable<double> values) =>
			new FloatRange(
				(float) values.Min(),
				(float) values.Max()
			);
	}
}
