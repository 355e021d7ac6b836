/*
 * Builds the performance panel: a frame rate dropdown that sets Application.targetFrameRate from
 * the chosen option's text, and a toggle bound to Application.runInBackground.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences.Categories
{
    public class PerformancePrefCat : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _fpsHeader;
        [SerializeField]
        private TMP_Text _label;
        [SerializeField]
        private TMP_Dropdown _fpsSettings;
        [SerializeField]
        private Toggle _runInBackground;

        public RectTransform RectTransform => GetComponent<RectTransform>();

        public void Init()
        {
            // Every entry other than Auto must parse as an integer, because UpdateFpsSettings
            // passes the label text to int.Parse.
            var fpsSettingStrings = new List<string>
            {
                "Auto",
                "10",
                "15",
                "20",
                "30",
                "60",
            };

            _fpsSettings.SetOptions(fpsSettingStrings);
            _fpsSettings.onValueChanged.AddListener(UpdateFpsSettings);
            // The value is read from the live Application setting before the listener is attached,
            // so this assignment writes nothing back.
            _runInBackground.isOn = Application.runInBackground;
            _runInBackground.onValueChanged.AddListener(ChangeRunInBackground);
        }

        private void UpdateFpsSettings(int value)
        {
            // The option text decides the rate, not the index. For example, index 4 gives "30", so
            // the target becomes 30 frames per second.
            var fpsString = _fpsSettings.options[value].text;

            if (fpsString.Equals("Auto"))
            {
                // -1 asks Unity for the platform's default frame rate.
                Application.targetFrameRate = -1;
            }
            else
            {
                Application.targetFrameRate = int.Parse(fpsString);
            }
        }

        private void ChangeRunInBackground(bool on)
        {
            Application.runInBackground = on;
        }

        public void SetTheme(IUiStyle style)
        {
            _fpsHeader.StyleTextCustomSize(12);
            
            _fpsSettings.StyleDropdown(style);
            _label.StyleText(TextType.Regular);
        }
    }
}
