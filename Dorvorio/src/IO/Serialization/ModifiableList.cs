/*
 * Keeps a list stored as a JSON array under one key of an IValueStorage and edits it by load,
 * modify, save. Each ModifyElements call deserializes the whole list through the subclass's
 * ToNiceObject and runs the action. It then writes the entire list back through the convert
 * function, or saves nothing if the action throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.IO.ValueStorage;
using Newtonsoft.Json;

namespace Dorvorio.IO.Serialization
{
    public abstract class ModifiableList<TElement, TElementJson> where TElementJson : ISerializable<TElement>, new()
    {
        private readonly IValueStorage _values;
        private readonly string        _key;

        private readonly Func<TElement, TElementJson> _convert;

        protected abstract TElement ToNiceObject(TElementJson element);

        protected ModifiableList(IValueStorage values, string key, Func<TElement, TElementJson> convert)
        {
            _values = values;
            _key = key;
            _convert = convert;
        }

        protected void ModifyElements(Action<List<TElement>> action)
        {
            // The 0 result exists only so this overload can reuse the generic one's load, run,
            // save sequence.
            ModifyElements<int>(all =>
            {
                action(all);
                return 0;
            });
        }

        protected TResult ModifyElements<TResult>(Func<List<TElement>, TResult> action)
        {
            var all = Load();
            var result = action(all);
            Save(all);
            return result;
        }

        protected List<TElement> Load()
        {
            // A missing key reads as "[]", which gives an empty list.
            var all = JsonConvert.DeserializeObject<IEnumerable<TElementJson>>(_values.GetString(_key, "[]")).Select(ToNiceObject).ToList();
            return all;
        }

        private void Save(IEnumerable<TElement> value)
        {
            _values.SetJsonEnumerable(_key, value, _convert);
        }
    }
}
