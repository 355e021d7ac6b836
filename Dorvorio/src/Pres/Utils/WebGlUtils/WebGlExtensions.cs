/*
 * Wrappers over Unity for opening links and logging, plus a helper that makes a UI element open a
 * link. GetMemoryLog always returns an empty string.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.Utils.WebGlUtils
{
    public static class WebGlExtensions
    {
        public static void OpenURL(string url)
        {
            Application.OpenURL(url);
        }

        public static void LogToConsole(string message)
        {
            Debug.Log(message);
        }

        public static string GetMemoryLog()
        {
            return string.Empty;
        }

        /// <summary>
        /// In the editor the action calls Application.OpenURL directly, and elsewhere it goes
        /// through OpenURL. It is bound through EnsureComponent and SetTriggerEvent to PointerDown,
        /// so it fires when the press starts, not on release.
        /// </summary>
        public static void OpenURLOnClick(this Selectable button, string url)
        {
            System.Action openUrl;
            if (Application.isEditor)
            {
                openUrl = () =>
                {
                    Application.OpenURL(url);
                };
            }
            else
            {
                openUrl = () =>
                {
                    OpenURL(url);
                };
            }

            button.gameObject
                .EnsureComponent<EventTrigger>()
                .SetTriggerEvent(EventTriggerType.PointerDown, openUrl);
        }
    }
}
