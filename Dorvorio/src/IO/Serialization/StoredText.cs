/*
 * Reads and writes one string under a fixed key of an IValueStorage. Value passes "" to GetString
 * as the fallback, so an unset key yields an empty string.
 */
using Dorvorio.IO.ValueStorage;
using Dorvorio.Pres.Utils;

namespace Dorvorio.IO.Serialization
{
    public class StoredText : IText
    {
        private readonly IValueStorage _values;
        private readonly string _key;

        public StoredText(IValueStorage values, string key) 
        {
            _values = values;
            _key    = key;
        }
        
        public string Value()
        {
            return _values.GetString(_key, "");
        }

        public void ChangeTo(string value)
        {
            _values.SetString(_key, value);
        }
    }
}
