/*
 * Pairs a string value with optional string parameters in a serializable struct; IsEmpty looks
 * only at Value and ignores Params.
 */
using Sirenix.Utilities;

namespace Dorvorio.Models.DataSourceLayer
{
    [System.Serializable]
    public struct ParamValue
    {
        public string Value;
        public string[] Params;

        /// <summary>
        /// Passes an empty array so Params is not null, unlike a default-constructed ParamValue,
        /// whose Params is null.
        /// </summary>
        public ParamValue(string value) : this(value, new string[0])
        {
        }

        public ParamValue(string value, params string[] parameters)
        {
            Value = value;
            Params = parameters;
        }

        public bool IsEmpty() => Value.IsNullOrWhitespace();
    }
}
