using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences.Categories
{
    /// <summary>
    /// How filtered and highlighted map objects are shown: faded out, or hidden.
    /// </summary>
    public class FiltersPrefCat : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _header;
        [SerializeField]
        private TMP_Text _label;
        [SerializeField]
        private Toggle _highlightFadeToggle;

        public void Init()
        {
            // The listener is added after the saved value is shown, so showing it saves nothing.
            _highlightFadeToggle.isOn = ApplicationSettings.UserPreferences.HighlightFadeMapObjects;
            _highlightFadeToggle.onValueChanged.AddListener(on => ApplicationSettings.UserPreferences.HighlightFadeMapObjects = on);
        }

        public void SetTheme(IUiStyle style)
        {
            _header.StyleTextCustomSize(12);
            _label.StyleText(TextType.Regular);
            _highlightFadeToggle.StyleToggle(style);
        }
    }
}
