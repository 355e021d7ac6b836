/*
 * Defines a plain name/value pair and two helpers that write a name with parameters as name[p1,p2]
 * and split such a string back apart.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Core.Common
{
    public struct Attribute
    {
        public string Name;
        public string Value;

        public Attribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public override string ToString()
        {

            return Name + ": " + Value;
        }
    }

    public static class AttributeExtensions
    {
        public static string Serialize(string name, params string[] parameters)
        {
            // Only the name is returned when there are no parameters or all are empty:
            // Serialize("a", "", "") gives "a", while Serialize("a", "x", "") gives "a[x,]".
            if (parameters == null || !parameters.Any(p => p != ""))
                return name;

            return name + '[' + string.Join(",", parameters) + ']';
        }

        public static (string name, string[] parameters) Deserialize(string attrWithParameters)
        {
            // Trailing ']' characters are trimmed and the rest is split on '[': "a[x,y]" gives
            // name "a" and parameters ["x","y"], no '[' gives null parameters, and null input
            // gives (null, null).
            var splitString = attrWithParameters?.TrimEnd(']').Split('[');
            var name = splitString?.FirstOrDefault();
            var parameters = splitString != null && splitString.Length > 1 ? splitString.LastOrDefault()?.Split(',') : null;
            return (name, parameters);
        }
    }
}
