/*
 * Pairs a name with a string value and compares two pairs field by field using ordinal string
 * equality.
 */
using System;

namespace Dorvorio.Core.Filters
{
    public struct NameGeoValue : IEquatable<NameGeoValue>
    {
        public string Name;
        public string Value;

        /// <summary>
        /// A null Name still counts as named here. Only an empty-string Name or a null Value makes
        /// this false, so Default reports false.
        /// </summary>
        public bool HasValue => Name != string.Empty && Value != null;

        /// <summary>
        /// Differs from default(NameGeoValue), whose fields are null, and the two do not compare
        /// equal.
        /// </summary>
        public static NameGeoValue Default => new NameGeoValue(string.Empty, string.Empty);

        public NameGeoValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public bool Equals(NameGeoValue other)
        {
            return string.Equals(Name, other.Name) && Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            if (obj is NameGeoValue otherObj)
            {
                return Equals(otherObj);
            }

            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields hash as 0, and unchecked lets the multiply by 397 wrap on overflow.
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Value != null ? Value.GetHashCode() : 0);
            }
        }
    }
}
