/*
 * Pairs a text label with a Unity color for label rows, and treats two pairs as equal when their
 * colors differ by only tiny float amounts.
 */
using System;
using UnityEngine;

namespace Dorvorio.Core.Util
{
    public readonly struct ColorLabelPair : ILabelPair, IEquatable<ColorLabelPair>
    {
        public string Label { get; }

        public Color Color { get; }

        public LabelPairType Type => LabelPairType.Color;

        public ColorLabelPair(string label, Color color)
        {
            Label = label;
            Color = color;
        }

        public bool Equals(ColorLabelPair other)
        {
            // Labels must match exactly by ordinal comparison, while each color channel may differ
            // by less than 0.0001, so red values of 0.5 and 0.50005 count as equal.
            return Label == other.Label &&
                   Math.Abs(Color.r - other.Color.r) < 0.0001f &&
                   Math.Abs(Color.g - other.Color.g) < 0.0001f &&
                   Math.Abs(Color.b - other.Color.b) < 0.0001f &&
                   Math.Abs(Color.a - other.Color.a) < 0.0001f;
        }

        public override bool Equals(object obj)
        {
            return obj is ColorLabelPair other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplies the label hash by 397 and XORs in the color hash. A null label
                // contributes zero, and unchecked lets the product wrap instead of throwing.
                return ((Label != null ? Label.GetHashCode() : 0) * 397) ^ Color.GetHashCode();
            }
        }

        public override string ToString()
        {
            return $"{Label}: {Color}";
        }
    }
}
