using System;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Inclusive span of whole numbers, such as the years a profile covers.
    /// </summary>
    public class IntRange
    {
        public readonly int From;
        public readonly int To;

        public IntRange(int from, int to)
        {
            From = from;
            To = to;
        }

        public int Min => Math.Min(From, To);
        public int Max => Math.Max(From, To);

        public bool Includes(float value)
        {
            return value >= Min && value <= Max;
        }
    }
}
