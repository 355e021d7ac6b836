/*
 * Preferences section that shows the screenshot settings from ApplicationSettings.UserPreferences
 * and writes each change straight back. Init sets the controls from the stored values before it
 * adds any listener, so the initial values are not written back as changes. Toggles save on every
 * change, and the text fields save only when editing ends.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences.Categories
{
    /// <summary>
    /// What a screenshot holds and where it goes: watermark, ruler frame, file name and folder.
    /// </summary>
    public class ScreenshotPrefsCat : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _header;
        [SerializeField]
        private Toggle _includeWatermarkToggle;
        [SerializeField]
        private Toggle _includeRulerFrameToggle;
        [SerializeField]
        private TMP_InputField _nameInput;
        [SerializeField]
        private TMP_InputField _exportPathInput;
        [SerializeField]
        private TMP_Text[] _labels;

        public void Init()
        {
            var preferences = ApplicationSettings.UserPreferences;
            _includeWatermarkToggle.isOn = preferences.ScreenshotIncludeWatermark;
            _includeRulerFrameToggle.isOn = preferences.ScreenshotIncludeRulerFrame;
            _nameInput.text = preferences.ScreenshotName;
            // An empty folder means the application's data folder (see UiManager).
            _exportPathInput.text = preferences.ScreenshotExportPath;

            // The listeners go through ApplicationSettings.UserPreferences on each event rather
            // than the local preferences variable, so they write to whatever preferences object is
            // current at that moment.
            _includeWatermarkToggle.onValueChanged.AddListener(on => ApplicationSettings.UserPreferences.ScreenshotIncludeWatermark = on);
            _includeRulerFrameToggle.onValueChanged.AddListener(on => ApplicationSettings.UserPreferences.ScreenshotIncludeRulerFrame = on);
            _nameInput.onEndEdit.AddListener(text => ApplicationSettings.UserPreferences.ScreenshotName = text);
            _exportPathInput.onEndEdit.AddListener(text => ApplicationSettings.UserPreferences.ScreenshotExportPath = text);
        }

        public void SetTheme(IUiStyle style)
        {
            // The header uses a fixed size of 12, and every label in _labels gets the regular text
            // style.
            _header.StyleTextCustomSize(12);
            _labels.StyleText(TextType.Regular);
            _includeWatermarkToggle.StyleToggle(style);
            _includeRulerFrameToggle.StyleToggle(style);
            _nameInput.StyleInputField(style);
            _exportPathInput.StyleInputField(style);
        }
    }
}
