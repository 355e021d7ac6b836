using System.Collections.Generic;

namespace Dorvorio.Pres.Surfaces
{
    /// <summary>
    /// The display settings of the loaded surfaces, as a presentation slide keeps them.
    /// </summary>
    public struct SurfaceSettingsPresentation
    {
        public List<SurfacePopupUserSettingData> Settings { get; set; }

        public bool HasSettings => Settings != null && Settings.Count > 0;
    }
}
