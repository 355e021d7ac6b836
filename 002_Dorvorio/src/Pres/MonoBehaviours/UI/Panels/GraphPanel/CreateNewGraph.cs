using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel
{
    /// <summary>
    /// The "new graph" tile that closes a graph panel's grid; new charts are placed before it.
    /// </summary>
    public class CreateNewGraph : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _label;

        public void SetTheme(IUiStyle style)
        {
            _button.StyleButton(style);
            _label.StyleText(TextType.Regular);
        }
    }
}
