using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dorvorio.IO.ValueStorage
{
    /// <summary>
    /// Value storage kept as one JSON object per user in the cloud, in a preference file named
    /// per storage. Load fetches it once; every change uploads the whole object again.
    /// </summary>
    public class CloudJsonValueStorage : IValueStorage
    {
        /// <summary>
        /// Files of every storage made in this session, so they can all be deleted together.
        /// </summary>
        private static readonly HashSet<string> FileNames = new HashSet<string>();

        private readonly string _fileName;
        private JObject _values = new JObject();

        public CloudJsonValueStorage(string fileName)
        {
            _fileName = fileName;
            FileNames.Add(fileName);
        }

        private static string Email => SessionManager.Instance.CurrentUserInfo.EmailAddress;

        /// <summary>
        /// Fetches the stored object and then calls onLoaded. A missing or unreadable file
        /// leaves the storage empty, as for a first run.
        /// </summary>
        public void Load(Action onLoaded)
        {
            SessionManager.Instance.WebClient.GetUnityPreferencesFile(Email, _fileName, (request, response) =>
            {
                _values = new JObject();
                if (response.IsNonNullAndSuccess())
                {
                    try
                    {
                        _values = JObject.Parse(response.DataAsText);
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning($"Preference file {_fileName} could not be read, starting empty: {e.Message}");
                    }
                }

                onLoaded?.Invoke();
            });
        }

        public object GetObject(string key)
        {
            return _values[key];
        }

        public void SetObject(string key, object value)
        {
            _values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            Save();
        }

        /// <summary>
        /// A stored string as is; any other stored value as its JSON text.
        /// </summary>
        public string GetString(string key, string defaultValue)
        {
            var token = _values[key];
            if (token == null)
                return defaultValue;

            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public void SetString(string key, string value)
        {
            _values[key] = value;
            Save();
        }

        private void Save()
        {
            var bytes = Encoding.UTF8.GetBytes(_values.ToString(Formatting.None));
            SessionManager.Instance.WebClient.UploadUnityPreferenceFile(Email, _fileName, bytes, (request, response) =>
            {
                if (!response.IsNonNullAndSuccess())
                    Debug.LogWarning($"Saving preference file {_fileName} failed. {response.FormatMessage()}");
            });
        }

        /// <summary>
        /// Deletes every preference file of this session from the cloud, then quits, so no
        /// storage writes them back.
        /// </summary>
        public static void DeleteAllCloudPrefs()
        {
            var remaining = FileNames.Count;
            if (remaining == 0)
            {
                Application.Quit();
                return;
            }

            foreach (var fileName in FileNames.ToArray())
            {
                SessionManager.Instance.WebClient.DeleteUnityPreferencesFile(Email, fileName, (request, response) =>
                {
                    if (!response.IsNonNullAndSuccess())
                        Debug.LogWarning($"Deleting preference file {fileName} failed. {response.FormatMessage()}");
                    if (--remaining == 0)
                        Application.Quit();
                });
            }
        }
    }
}
