using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A symbol font (each glyph one map symbol) with the size its glyphs are drawn at.
    /// </summary>
    public class FontSprites
    {
        public Font Font { get; }
        public float Size { get; }

        public FontSprites(Font font, float size)
        {
            Font = font;
            Size = size;
        }
    }
}
