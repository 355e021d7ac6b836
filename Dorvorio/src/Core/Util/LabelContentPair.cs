/*
 * Holds a label row with text content, keeping the original label element, such as an icon or
 * color pair, beside the copied label text.
 */
using System;

namespace Dorvorio.Core.Util
{
    public class LabelContentPair : ILabelPair, IEquatable<LabelContentPair>
    {
        public string Label { get; }

        public ILabelPair LabelElement { get; }

        public string Content { get; }

        public LabelPairType Type => LabelPairType.Content;

        /// <summary>
        /// Wraps the plain label in an IconLabelPair without an icon, so LabelElement is set even
        /// when no element is supplied.
        /// </summary>
        public LabelContentPair(string label, string content) : this(new IconLabelPair(label, null), content)
        {
        }

        public LabelContentPair(ILabelPair labelElement, string content)
        {
            Label = labelElement.Label;
            LabelElement = labelElement;
            Content = content;
        }
        
        public bool Equals(LabelContentPair other)
        {
            // Equality and hashing use only the label text and content, so pairs whose
            // LabelElement differs in icon or color still compare equal.
            return Label == other.Label && Content == other.Content;
        }

        public override bool Equals(object obj)
        {
            return obj is LabelContentPair other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Label, Content);
        }

        public override string ToString()
        {
            return $"{Label}: {Content}";
        }
    }
}
