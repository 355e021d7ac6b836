using System.Runtime.InteropServices;
using Microsoft.Win32;
using UnityEngine;

namespace Dorvorio.Startup.LocalData
{
    /// <summary>
    /// Checks the .NET Framework installed on a Windows machine, as the registry records it.
    /// Other platforms have no such registry and run on the runtime the player brings.
    /// </summary>
    public static class DotNetVersionTest
    {
        private const string FrameworkKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";

        /// <summary>
        /// Release number of .NET Framework 4.7.2, the oldest the player runs on.
        /// </summary>
        private const int NeededRelease = 461808;

        public static void GetAndLogVersionsFromRegistry()
        {
            Debug.Log("Runtime: " + RuntimeInformation.FrameworkDescription);
            var release = GetInstalledRelease();
            Debug.Log(release == null
                ? ".NET Framework 4.5 or later: not found in the registry."
                : $".NET Framework release {release} found in the registry (needed: {NeededRelease}).");
        }

        public static bool IsNeededVersionInstalled()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return true;

            return GetInstalledRelease() >= NeededRelease;
        }

        /// <summary>
        /// The framework's release number, or null without a registry or an installed framework.
        /// </summary>
        private static int? GetInstalledRelease()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return null;

            using (var key = Registry.LocalMachine.OpenSubKey(FrameworkKey))
            {
                return key?.GetValue("Release") as int?;
            }
        }
    }
}
