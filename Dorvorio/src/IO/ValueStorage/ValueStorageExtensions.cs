/*
 * Gives typed access to an IValueStorage, which holds untyped objects under string keys. A read
 * takes the stored object through a Json.NET round trip, serializing it and then deserializing it
 * into a TJson wrapper, and ToNiceObject turns that wrapper into the model type. A write goes the
 * other way and stores the wrapper's JSON as an untyped Json.NET object. GetObject builds on
 * GetJson, and the enumerable pair applies the same round trip to each element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.IO.Serialization;
using Newtonsoft.Json;

namespace Dorvorio.IO.ValueStorage
{
    public static class ValueStorageExtensions
    {
        public static T GetObject<T, TJson>(
            this IValueStorage values,
            string key
        ) where T : class
            where TJson : ISerializable<T>, new()
        {
            // The identity transform converts the stored wrapper as it is.
            return values.GetObject<T, TJson>(key, json => json);
        }

        public static T GetObject<T, TJson>(
            this IValueStorage values,
            string key,
            Func<TJson, TJson> transform
        ) where T : class
            where TJson : ISerializable<T>, new()
        {
            // A missing key yields default(TJson), and the check below turns that into a null
            // result instead of calling ToNiceObject.
            var json = values.GetJson(key, () => default(TJson));
            if (!Equals(json, default(TJson)))
            {
                json = transform(json);
                return json.ToNiceObject();
            }
            return default(T);
        }

        public static TJson GetJson<TJson>(
            this IValueStorage values,
            string key,
            Func<TJson> makeDefault
        ) where TJson : new()
        {
            var value = values.GetObject(key);
            var (jsonString, json) = Deserialize<TJson>(value);
            // SerializeObject never returns an empty string, so only a missing (null) value
            // reaches makeDefault below.
            if (value == null) jsonString = "";
            return (string.IsNullOrEmpty(jsonString)) ? makeDefault() : json;
        }

        private static (string jsonString, TJson json) Deserialize<TJson>(object obj)
        {
            try
            {
                var serializeObject = JsonConvert.SerializeObject(obj);
                var obj2 = JsonConvert.DeserializeObject<TJson>(serializeObject);
                return (serializeObject, obj2);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        public static void SetObject<T>(this IValueStorage values, string key, ISerializable<T> json)
        {
            var obj =
                JsonConvert.DeserializeObject<object>(JsonConvert
                    .SerializeObject(json));
            values.SetObject(key, obj);
        }
        
        public static IEnumerable<TElement> GetJsonEnumerable<TElement, TElementJson>(
            this IValueStorage values,
            string key
        ) where TElementJson : ISerializable<TElement>, new()
        {
            var obj = values.GetObject(key);

            var jsonString = JsonConvert.SerializeObject(obj);
            // A missing key reads as an empty array, so the result is an empty sequence rather
            // than null.
            if (obj == null) jsonString = "[]";
            var json = JsonConvert.DeserializeObject<IEnumerable<TElementJson>>(jsonString);

            // Select is lazy, so ToNiceObject runs again each time the returned sequence is
            // enumerated.
            return json.Select(x => x.ToNiceObject());
        }
        
        public static void SetJsonEnumerable<TElement, TElementJson>(
            this IValueStorage values,
            string key,
            IEnumerable<TElement> value,
            Func<TElement, TElementJson> convert
        ) where TElementJson : ISerializable<TElement>
        {
            var array = value.Select(convert);
            var obj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(array));
            values.SetObject(key, obj);
        }
    }
}
