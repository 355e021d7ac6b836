// Plain stand-in for TextMeshPro (TMPro): TMP_Text and its UI/world forms hold the text and its look
// as values; sizes are a plain estimate from the text's length and font size (nothing is drawn).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36;
        public FontStyles fontStyle { get; set; }
        public FontWeight fontWeight { get; set; } = FontWeight.Regular;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping { get; set; } = true;
        public TextOverflowModes overflowMode { get; set; }
        public bool richText { get; set; } = true;
        public Vector4 margin { get; set; }

        public float alpha
        {
            get => color.a;
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>About 0.55 of the font size per character of the longest line, 1.2 of it per line.</summary>
        public Vector2 GetPreferredValues(string text)
        {
            var lines = (text ?? "").Split('\n');
            var longest = 0;
            foreach (var line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return new Vector2(longest * fontSize * 0.55f + margin.x + margin.z, lines.Length * fontSize * 1.2f + margin.y + margin.w);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
