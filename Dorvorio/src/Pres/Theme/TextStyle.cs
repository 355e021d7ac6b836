using TMPro;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// The font and size one kind of text takes.
    /// </summary>
    public class TextStyle
    {
        public TMP_FontAsset Font { get; }
        public int FontSize { get; }

        public TextStyle(TMP_FontAsset font, int fontSize)
        {
            Font = font;
            FontSize = fontSize;
        }
    }
}
