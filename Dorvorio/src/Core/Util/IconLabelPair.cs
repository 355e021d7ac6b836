/*
 * Pairs a text label with an optional sprite icon for label rows, and compares pairs by label text
 * and icon.
 */
using System;
using UnityEngine;

namespace Dorvorio.Core.Util
{
    [Serializable]
    public struct IconLabelPair : ILabelPair, IEquatable<IconLabelPair>
    {
        public string Label { get; }

        public Sprite Icon { get; }

        public LabelPairType Type => LabelPairType.Icon;

        public IconLabelPair(string label, Sprite icon)
        {
            Label = label;
            Icon = icon;
        }

        public bool Equals(IconLabelPair other)
        {
            // Static object.Equals treats two null icons as equal and otherwise uses the sprite's
            // own Equals.
            return Label == other.Label && Equals(Icon, other.Icon);
        }

        public override bool Equals(object obj)
        {
            return obj is IconLabelPair other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Label != null ? Label.GetHashCode() : 0) * 397) ^
                       (Icon != null ? Icon.GetHashCode() : 0);
            }
        }

        public override string ToString()
        {
            // Reports only whether an icon is set, not which icon it is.
            return $"{Label}: has icon: {Icon != null}";
        }
    }
}
