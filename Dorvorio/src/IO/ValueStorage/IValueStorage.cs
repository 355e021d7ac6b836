namespace Dorvorio.IO.ValueStorage
{
    /// <summary>
    /// Key-value store of plain JSON-like values (strings, numbers, and the object/array trees
    /// Json.NET makes); ValueStorageExtensions builds typed access on top of it.
    /// </summary>
    public interface IValueStorage
    {
        /// <summary>
        /// The value stored under key, or null when there is none.
        /// </summary>
        object GetObject(string key);

        void SetObject(string key, object value);

        /// <summary>
        /// The text stored under key, or defaultValue when there is none.
        /// </summary>
        string GetString(string key, string defaultValue);

        void SetString(string key, string value);
    }
}
