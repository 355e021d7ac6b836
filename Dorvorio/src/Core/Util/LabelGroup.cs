/*
 * Groups label rows into one nested ILabelPair whose label is always empty. Separator is defined
 * alongside it as a row type with no state.
 */
using System;
using Dorvorio.Pres.Utils.Collections;

namespace Dorvorio.Core.Util
{
    public class LabelGroup : ILabelPair, IEquatable<LabelGroup>
    {
        public string Label { get; }

        public ILabelPair[] Items { get; }
        
        public LabelPairType Type => LabelPairType.Group;

        public LabelGroup(ILabelPair[] items)
        {
            Label = string.Empty;
            Items = items; 
        }

        public bool Equals(LabelGroup other)
        {
            // Equality depends only on the items, compared with EqualsCollection, since the label
            // is always empty.
            return Items.EqualsCollection(other.Items);
        }

        public override bool Equals(object obj)
        {
            return obj is LabelGroup other && Equals(other);
        }

        public override int GetHashCode() => Items?.GetHashCode() ?? 0;
    }

    /// <summary>
    /// Carries no data, so every Separator value is identical.
    /// </summary>
    public struct Separator : ILabelPair
    {
        public string Label => string.Empty;
        public LabelPairType Type => LabelPairType.Separator;
    }
}
