using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// A small label telling what a map tool is editing; hidden while no tool edits.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ToolEditIndicator : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _label;

        public void HideIndicator() => gameObject.SetActive(false);

        public void SetTheme(IUiStyle style)
        {
            _background.color = style.UiDark.Alpha(0.8f);
            _label.StyleText(TextType.SmallLabel);
        }
    }
}
