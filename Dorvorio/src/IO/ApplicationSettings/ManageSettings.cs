using System.IO;
using UnityEngine;

namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// Housekeeping of the settings stored on this machine.
    /// </summary>
    public static class ManageSettings
    {
        /// <summary>
        /// Deletes the settings file of this machine; the cloud settings are left alone.
        /// </summary>
        public static void DeleteAllLocallyStoredSettings()
        {
            if (File.Exists(LocalUserSettings.FilePath))
                File.Delete(LocalUserSettings.FilePath);
            Debug.Log("Locally stored settings deleted.");
        }
    }
}
