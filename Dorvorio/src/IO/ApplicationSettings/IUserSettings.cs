using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Models.ApplicationSettings.UserPreferences;

namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// The user's own settings, the same on every machine the user signs in on.
    /// </summary>
    public interface IUserSettings
    {
        IUserPreferences Preferences { get; set; }

        /// <summary>
        /// The data sources and sublayers loaded when the last session ended; null when none were
        /// saved.
        /// </summary>
        ILoadedDataSourcesSettings LoadedDataSourcesSettings { get; set; }
    }
}
