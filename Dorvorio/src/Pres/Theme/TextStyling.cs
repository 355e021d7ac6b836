using System.Collections.Generic;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// A theme's text styles, one for each kind of text.
    /// </summary>
    public class TextStyling
    {
        public IReadOnlyDictionary<TextType, TextStyle> Styles { get; }

        public TextStyling(IReadOnlyDictionary<TextType, TextStyle> styles)
        {
            Styles = styles;
        }
    }
}
