using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.ApplicationSettings.UserPreferences;
using Dorvorio.Pres.Theme;
using Dorvorio.Shared.Models.Internal;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Startup
{
    /// <summary>
    /// Process-wide settings of the session: the active theme, the signed-in user's cloud settings
    /// and preferences, and the map setups to choose from.
    /// </summary>
    public static class ApplicationSettings
    {
        private static UserSettings _userSettings;
        private static DataSettings _dataSettings;
        private static MapSetup[] _cloudMapSetups = new MapSetup[0];
        private static Action<ITheme> _onThemeInitialized;

        public static ITheme Theme { get; private set; }

        public static event Action<ITheme> OnSetTheme;

        /// <summary>
        /// Fires when the cloud map setups have been refreshed.
        /// </summary>
        public static event Action OnMapSetupCollectionChanged;

        /// <summary>
        /// Exists before sign-in, so the sign-in screen can change it; it is read from the cloud by
        /// Init.
        /// </summary>
        public static IUserSettings UserSettings => _userSettings ??= new UserSettings();

        public static IDataSettings DataSettings => _dataSettings ??= new DataSettings();

        /// <summary>
        /// Null until the user's settings have arrived; built from the stored preferences, or from
        /// the defaults for a user who has none.
        /// </summary>
        public static UserPreferences UserPreferences { get; private set; }

        /// <summary>
        /// The general map setups of the scene, then the tenant's map setups from the cloud.
        /// </summary>
        public static IEnumerable<MapSetup> MapSetups => LocalApplicationSettings.GeneralMapSetups.Concat(_cloudMapSetups);

        /// <summary>
        /// Loads the signed-in user's settings; UserSettings.OnGotCloudUserSettings and
        /// DataSettings.OnGotCloudDataSettings fire when each has arrived.
        /// </summary>
        public static void Init()
        {
            // Subscribed before any caller can subscribe, so UserPreferences exists when the
            // callers hear of the settings.
            IO.ApplicationSettings.UserSettings.OnGotCloudUserSettings += () => UserPreferences = new UserPreferences();

            _userSettings ??= new UserSettings();
            _dataSettings ??= new DataSettings();
            _userSettings.LoadFromCloud();
            _dataSettings.LoadFromCloud();
        }

        /// <summary>
        /// Makes the theme current and tells every listener; the theme's index is kept in the
        /// user's preferences once they exist.
        /// </summary>
        public static void ActivateTheme(ITheme theme)
        {
            Theme = theme;
            if (UserPreferences != null)
                UserPreferences.Theme = theme.Index;

            var waiting = _onThemeInitialized;
            _onThemeInitialized = null;
            waiting?.Invoke(theme);
            OnSetTheme?.Invoke(theme);
        }

        /// <summary>
        /// Calls back with the theme at once, or when the first theme is activated.
        /// </summary>
        public static void CallOnThemeInitialized(Action<ITheme> call)
        {
            if (Theme != null)
                call(Theme);
            else
                _onThemeInitialized += call;
        }

        /// <summary>
        /// Fetches the tenant's map setups from the cloud, then raises OnMapSetupCollectionChanged.
        /// </summary>
        public static void RefreshCloudMapSetups()
        {
            SessionManager.Instance.WebClient.GetAllCosmosItemsOfType(ContentTypeConstants.MapSetup, (request, response) =>
            {
                if (!response.IsNonNullAndSuccess())
                {
                    Debug.LogWarning($"Getting the map setups failed. {response.FormatMessage()}");
                    return;
                }

                var rawResult = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                _cloudMapSetups = JsonConvert.DeserializeObject<MapSetup[]>(rawResult.result.ToString());
                OnMapSetupCollectionChanged?.Invoke();
            });
        }
    }
}
