using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Styles a selectable drawn by a fill image, such as a dropdown button: the fill takes the
    /// state colours of the dropdown style, and the extra graphics follow the state too.
    /// </summary>
    public class BorderFillSelectableStyler : MonoBehaviour
    {
        public void Style(Selectable selectable, Image fill, IUiStyle style, DropdownStyle dropdownStyle, params Graphic[] graphics)
        {
            fill.sprite = style.UiElements.InputElementFill;
            fill.type = Image.Type.Sliced;
            selectable.targetGraphic = fill;
            selectable.SetSelectableColors(dropdownStyle == DropdownStyle.Secondary ? SelectableStyle.Dark : SelectableStyle.Standard, graphics);
        }
    }
}
