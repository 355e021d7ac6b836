using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// Local settings kept as one JSON object in a file in the persistent data folder; every
    /// change writes the file again.
    /// </summary>
    public class LocalUserSettings : ILocalUserSettings
    {
        public static string FilePath => Path.Combine(Application.persistentDataPath, "LocalUserSettings.json");

        private readonly JObject _values;

        public LocalUserSettings()
        {
            _values = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }

        public string LastUsedFolder
        {
            get => (string)_values[nameof(LastUsedFolder)];
            set
            {
                _values[nameof(LastUsedFolder)] = value;
                File.WriteAllText(FilePath, _values.ToString());
            }
        }
    }
}
