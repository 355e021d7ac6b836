using System;
using System.Collections.Generic;
using Dorvorio.IO.ValueStorage;
using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Models.ApplicationSettings.UserPreferences;
using Dorvorio.Shared.Models.Internal;
using Newtonsoft.Json.Linq;

namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// The user's settings, kept in the user's preference file on the server. Until the file has
    /// been loaded nothing is written to it; a user without a file starts from the defaults.
    /// </summary>
    public class UserSettings : IUserSettings
    {
        private const string LoadedDataSourcesKey = "LoadedDataSources";

        /// <summary>
        /// Fires each time the settings file has arrived (or turned out to be missing).
        /// </summary>
        public static event Action OnGotCloudUserSettings;

        private readonly CloudJsonValueStorage _values = new CloudJsonValueStorage(FileNameConstants.UserSettings);
        private readonly StoredPreferences _preferences;
        private ILoadedDataSourcesSettings _loadedDataSourcesSettings;
        private bool _loaded;

        public UserSettings()
        {
            _preferences = new StoredPreferences(_values);
        }

        /// <summary>
        /// Needs a signed-in user; OnGotCloudUserSettings fires when done.
        /// </summary>
        public void LoadFromCloud()
        {
            _values.Load(() =>
            {
                _loaded = true;
                var loadedDataSources = _values.GetJson<Dictionary<Guid, List<Guid>>>(LoadedDataSourcesKey, () => null);
                _loadedDataSourcesSettings = loadedDataSources == null ? null : new LoadedDataSourcesSettings(loadedDataSources);
                OnGotCloudUserSettings?.Invoke();
            });
        }

        /// <summary>
        /// Null for a user who has no stored preferences yet.
        /// </summary>
        public IUserPreferences Preferences
        {
            get => _preferences.Value();
            set => _preferences.ChangeTo(value);
        }

        public ILoadedDataSourcesSettings LoadedDataSourcesSettings
        {
            get => _loadedDataSourcesSettings;
            set
            {
                // Before the file is loaded (on the sign-in screen) only the copy in memory changes.
                _loadedDataSourcesSettings = value;
                if (_loaded)
                    _values.SetObject(LoadedDataSourcesKey, value == null ? null : JToken.FromObject(value.LoadedDataSources));
            }
        }
    }
}
