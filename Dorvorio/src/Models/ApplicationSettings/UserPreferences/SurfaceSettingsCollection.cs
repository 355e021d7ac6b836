using System;
using System.Collections.Generic;
using Dorvorio.Pres.Surfaces;
using Newtonsoft.Json;

namespace Dorvorio.Models.ApplicationSettings.UserPreferences
{
    /// <summary>
    /// The user's saved display settings, one entry per surface; any change is reported so the
    /// preferences get saved.
    /// </summary>
    public class SurfaceSettingsCollection
    {
        public List<SurfacePopupUserSettingData> Settings { get; set; } = new List<SurfacePopupUserSettingData>();

        [JsonIgnore] public Action OnSettingsChanged;

        public bool TryGetSurfacePopupUserSetting(Guid surfaceContentId, out SurfacePopupUserSettingData setting)
        {
            setting = Settings.Find(s => s.SurfaceContentId == surfaceContentId);
            return setting != null;
        }

        /// <summary>
        /// Replaces the saved entry of the same surface, or adds one.
        /// </summary>
        public void SetSurfacePopupUserSetting(SurfacePopupUserSettingData setting)
        {
            Settings.RemoveAll(s => s.SurfaceContentId == setting.SurfaceContentId);
            Settings.Add(new SurfacePopupUserSettingData(setting));
            OnSettingsChanged?.Invoke();
        }

        public void RemoveSurfacePopupUserSetting(SurfacePopupUserSettingData setting)
        {
            if (Settings.RemoveAll(s => s.SurfaceContentId == setting.SurfaceContentId) > 0)
                OnSettingsChanged?.Invoke();
        }
    }
}
