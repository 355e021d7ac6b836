/*
 * Exposes a single object stored as JSON under one key of an IValueStorage. ChangeTo writes the
 * subclass's ToJson form. Value reads it back through GetObject, handing over Transform, which
 * subclasses can override and which by default returns the JSON object unchanged.
 */
using Dorvorio.IO.ValueStorage;

namespace Dorvorio.IO.Serialization
{
    public abstract class StoredObjectReference<TValue, TValueJson> : IReferenceTo<TValue>
            where TValue : class
            where TValueJson : ISerializable<TValue>, new()
    {
        protected IValueStorage Values => _values;
        private readonly IValueStorage _values;
        private readonly string        _key;

        protected abstract TValueJson ToJson(TValue value);
        protected StoredObjectReference(IValueStorage values, string key)
        {
            _values = values;
            _key = key;
        }

        public TValue Value()
        {
            return _values.GetObject<TValue, TValueJson>(_key, Transform);
        }

        protected virtual TValueJson Transform(TValueJson json)
        {
            return json;
        }

        public void ChangeTo(TValue value)
        {
            _values.SetObject(_key, ToJson(value));
        }
    }
}
