using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel
{
    /// <summary>
    /// The list of wellbore toggles (LabeledWellboreToggle) in a graph panel's side panel.
    /// </summary>
    public class WellZoneToggleGroup : MonoBehaviour
    {
        [SerializeField] private RectTransform _layout;

        public void SetTheme(IUiStyle style)
        {
            foreach (var text in _layout.GetComponentsInChildren<TMP_Text>(true))
                text.StyleText(TextType.Menu);
            foreach (var toggle in _layout.GetComponentsInChildren<Toggle>(true))
                toggle.StyleToggle(style);
        }
    }
}
