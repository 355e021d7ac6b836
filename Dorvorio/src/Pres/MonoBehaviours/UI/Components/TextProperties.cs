using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// The look of a text component to measure text with; Margin starts as the component's
    /// margins and, when changed, is measured in their place.
    /// </summary>
    public class TextProperties
    {
        public TMP_Text Text { get; }
        public Vector4 Margin { get; set; }

        public TextProperties(TMP_Text text)
        {
            Text = text;
            Margin = text.margin;
        }
    }
}
