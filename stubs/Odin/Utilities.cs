// Stand-in for Odin Inspector's Sirenix.Utilities: the extension methods the project calls on strings,
// sequences, lists and types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sirenix.Utilities
{
    public static class StringExtensions
    {
        /// <summary>True for null, empty or white space only.</summary>
        public static bool IsNullOrWhitespace(this string str) => string.IsNullOrWhiteSpace(str);
    }

    public static class LinqExtensions
    {
        /// <summary>Runs the action on every element at once and returns the source.</summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }

        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;

        /// <summary>Adds every element of the collection to the end of the list.</summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
        {
            foreach (var item in collection) list.Add(item);
        }

        /// <summary>Sorts the list in place by the default order of its elements.</summary>
        public static IList<T> Sort<T>(this IList<T> list) => list.Sort(Comparer<T>.Default.Compare);

        /// <summary>Sorts the list in place with the comparison.</summary>
        public static IList<T> Sort<T>(this IList<T> list, Comparison<T> comparison)
        {
            if (list is T[] array)
            {
                Array.Sort(array, comparison);
            }
            else if (list is List<T> l)
            {
                l.Sort(comparison);
            }
            else
            {
                var sorted = list.ToList();
                sorted.Sort(comparison);
                for (var i = 0; i < sorted.Count; i++) list[i] = sorted[i];
            }
            return list;
        }
    }

    public static class TypeExtensions
    {
        /// <summary>The type's name as written in C#, e.g. "List<Int32>" or "Dictionary<String, Object>".</summary>
        public static string GetNiceName(this Type type)
        {
            if (type.IsArray) return type.GetElementType().GetNiceName() + "[]";
            if (!type.IsGenericType) return type.Name;
            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0) name = name.Substring(0, tick);
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetNiceName)) + ">";
        }
    }
}

namespace Sirenix.OdinInspector
{
    // Imported by the project, nothing in it used.
    internal static class OdinInspectorNamespace { }
}

namespace Sirenix.Serialization
{
    // Imported by the project, nothing in it used.
    internal static class OdinSerializationNamespace { }
}
