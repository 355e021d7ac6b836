namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Number mapping between ranges.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// Maps value from from onto the same relative place in to, without clamping.
        /// </summary>
        public static float RemapValue(FloatRange from, FloatRange to, float value)
        {
            return FloatRange.RemapValue(from, to, value);
        }

        public static float RemapFloatRange(FloatRange from, FloatRange to, float value)
        {
            return FloatRange.RemapValue(from, to, value);
        }
    }
}
