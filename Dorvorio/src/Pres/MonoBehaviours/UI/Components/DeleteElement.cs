using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// An input row with a button that deletes it; what deleting does is left to the owner, who
    /// listens to the button.
    /// </summary>
    public class DeleteElement : MonoBehaviour
    {
        public TMP_InputField InputField;
        public Button Button;

        public void SetTheme(IUiStyle style)
        {
            InputField.StyleInputField(style);
            Button.SetSelectableColors(SelectableStyle.Icon);
        }
    }
}
