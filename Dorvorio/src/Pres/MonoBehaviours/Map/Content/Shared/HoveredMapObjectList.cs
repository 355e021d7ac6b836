using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content.Shared
{
    /// <summary>
    /// The list of map objects under the pointer, on the main canvas. It starts hidden.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class HoveredMapObjectList : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _label;

        public void SetTheme(IUiStyle style)
        {
            _background.color = style.UiDark.Alpha(0.8f);
            _label.StyleText(TextType.SmallLabel);
        }
    }
}
