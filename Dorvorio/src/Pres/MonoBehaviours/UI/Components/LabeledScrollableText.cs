using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// A label above a text that scrolls when it is longer than the element.
    /// </summary>
    public class LabeledScrollableText : MonoBehaviour
    {
        [SerializeField] private TMP_Text _label;
        [SerializeField] private TMP_Text _text;

        public TMP_Text LabelElement => _label;
        public TMP_Text TextElement => _text;

        public string ContentText
        {
            get => _text.text;
            set => _text.text = value;
        }

        public void SetTheme(IUiStyle style)
        {
            _label.StyleText(TextType.SmallLabel);
            _text.StyleText();
        }
    }
}
