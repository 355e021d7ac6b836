/*
 * Mirrors a FloatRange as two public fields a JSON serializer can store, and rebuilds the range
 * through ToNiceObject.
 */
using Dorvorio.Pres.Utils;

namespace Dorvorio.IO.Serialization
{
    public class FloatRangeJson : ISerializable<FloatRange>
    {
        public float From;
        public float To;

        public FloatRangeJson(FloatRange range)
        {
            From = range.From;
            To = range.To;
        }

        public FloatRange ToNiceObject()
        {
            return new FloatRange(From, To);
        }
    }
}
