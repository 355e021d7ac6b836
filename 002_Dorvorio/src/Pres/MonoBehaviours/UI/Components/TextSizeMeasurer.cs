using System.Collections.Generic;
using System.Linq;
using TMPro;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Widths text would take on one line in a text component's font and size, for sizing the
    /// elements around it.
    /// </summary>
    public static class TextSizeMeasurer
    {
        public static float MeasureWidth(TMP_Text textComponent) => MeasureWidth(textComponent, textComponent.text);

        public static float MeasureWidth(TMP_Text textComponent, string text) =>
            string.IsNullOrEmpty(text) ? 0f : textComponent.GetPreferredValues(text).x;

        public static IEnumerable<float> MeasureWidths(TMP_Text textComponent, IEnumerable<string> texts) =>
            texts.Select(text => MeasureWidth(textComponent, text));
    }
}
