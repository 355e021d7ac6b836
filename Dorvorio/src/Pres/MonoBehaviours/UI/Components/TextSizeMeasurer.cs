using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;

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

        /// <summary>
        /// The width in the component's look with the properties' margins instead of its own.
        /// </summary>
        public static float MeasureWidth(TextProperties properties, string text) =>
            string.IsNullOrEmpty(text) ? 0f : properties.Text.GetPreferredValues(text).x
                - properties.Text.margin.x - properties.Text.margin.z + properties.Margin.x + properties.Margin.z;

        public static TextProperties GetProperties(this TMP_Text textComponent) => new TextProperties(textComponent);

        /// <summary>
        /// True when the text is wider on one line than its rect, so part of it is cut off.
        /// </summary>
        public static bool HasHiddenText(this TMP_Text textComponent) =>
            MeasureWidth(textComponent) > textComponent.rectTransform.rect.width;

        public static IEnumerable<float> MeasureWidths(TMP_Text textComponent, IEnumerable<string> texts) =>
            texts.Select(text => MeasureWidth(textComponent, text));

        /// <summary>
        /// The widest label of the rows in the reference text's font, plus room for a row icon.
        /// </summary>
        public static float GetMaxWidth(this IEnumerable<LabeledAction> rows, TMP_Text textComponent) =>
            MeasureWidths(textComponent, rows.Select(row => row.Label)).DefaultIfEmpty(0f).Max() + OptionsLayout.OptionItem.IconSpace;

        /// <summary>
        /// The height of the text wrapped at the width: as many line heights as the one-line width
        /// needs lines, at least one.
        /// </summary>
        public static float MeasureHeight(TMP_Text textComponent, string text, float width)
        {
            var size = textComponent.GetPreferredValues(text ?? string.Empty);
            var lines = width > 0 ? Mathf.Max(1, Mathf.CeilToInt(size.x / width)) : 1;
            return size.y * lines;
        }

        /// <summary>
        /// The widest cell of each column; rows shorter than others leave their missing cells out.
        /// </summary>
        public static float[] GetColumnWidths(TMP_Text textComponent, string[][] rows)
        {
            var columnCount = rows.Length == 0 ? 0 : rows.Max(row => row.Length);
            var widths = new float[columnCount];
            foreach (var row in rows)
            {
                for (var i = 0; i < row.Length; i++) widths[i] = Mathf.Max(widths[i], MeasureWidth(textComponent, row[i]));
            }
            return widths;
        }
    }
}
