using System;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A span of floats from From to To. From may be above To (as with depths given negative);
    /// Min and Max give the ordered bounds, and Includes, Overlaps, Intersection and Clamp work on
    /// them.
    /// </summary>
    [Serializable]
    public struct FloatRange : IEquatable<FloatRange>
    {
        public float From;
        public float To;

        public static FloatRange One => new FloatRange(0f, 1f);
        public static FloatRange Zero => new FloatRange(0f, 0f);

        public FloatRange(float from, float to)
        {
            From = from;
            To = to;
        }

        /// <summary>
        /// With allowInverted, bounds given high first are taken in order (From the lower), as the
        /// map ruler's latitudes come top first; without it they are kept as given.
        /// </summary>
        public FloatRange(float from, float to, bool allowInverted)
            : this(allowInverted ? Math.Min(from, to) : from, allowInverted ? Math.Max(from, to) : to)
        {
        }

        public float Min => Math.Min(From, To);
        public float Max => Math.Max(From, To);

        /// <summary>
        /// Signed length, To minus From.
        /// </summary>
        public float Range() => To - From;

        public float Center() => (From + To) / 2f;

        public bool Includes(float value)
        {
            return value >= Min && value <= Max;
        }

        /// <summary>
        /// True when both ends of other lie within this range.
        /// </summary>
        public bool Includes(FloatRange other)
        {
            return Includes(other.From) && Includes(other.To);
        }

        public bool Overlaps(FloatRange other)
        {
            return Min <= other.Max && other.Min <= Max;
        }

        /// <summary>
        /// The part both ranges share, ordered from low to high. Only meaningful when they overlap.
        /// </summary>
        public FloatRange Intersection(FloatRange other)
        {
            return new FloatRange(Math.Max(Min, other.Min), Math.Min(Max, other.Max));
        }

        public float Clamp(float value)
        {
            return Math.Clamp(value, Min, Max);
        }

        /// <summary>
        /// Clamps both ends of value into bounds.
        /// </summary>
        public static FloatRange Clamp(FloatRange value, FloatRange bounds)
        {
            return new FloatRange(bounds.Clamp(value.From), bounds.Clamp(value.To));
        }

        /// <summary>
        /// Maps value from this range onto the same relative place in to, without clamping.
        /// </summary>
        public float RemapFloatRange(FloatRange to, float value)
        {
            return RemapValue(this, to, value);
        }

        /// <summary>
        /// Maps value from from onto the same relative place in to, without clamping. An empty from
        /// range maps everything to to.From.
        /// </summary>
        public static float RemapValue(FloatRange from, FloatRange to, float value)
        {
            if (from.Range() == 0f)
                return to.From;

            return to.From + (value - from.From) / from.Range() * to.Range();
        }

        public bool Equals(FloatRange other)
        {
            return From.Equals(other.From) && To.Equals(other.To);
        }

        public override bool Equals(object obj)
        {
            return obj is FloatRange other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(From, To);
        }

        public static FloatRange operator *(FloatRange range, float factor)
        {
            return new FloatRange(range.From * factor, range.To * factor);
        }

        public static bool operator ==(FloatRange a, FloatRange b) => a.Equals(b);
        public static bool operator !=(FloatRange a, FloatRange b) => !a.Equals(b);

        public override string ToString()
        {
            return $"{From} - {To}";
        }
    }
}
