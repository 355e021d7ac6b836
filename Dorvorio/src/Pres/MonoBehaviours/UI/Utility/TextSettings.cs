/*
 * Holds a font size, alignment and font for text setup. A missing font is replaced by the theme's
 * regular UI font when the object is built.
 */
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    public class TextSettings
    {
        public int FontSize { get; }
        public Font Font { get; }
        public TextAnchor TextAlignment { get; }
        
        public TextSettings(int fontSize, 
            TextAnchor textAlignment = default, 
            Font font = default)
        {
            FontSize = fontSize;
            TextAlignment = textAlignment;
            // The Unity object check also treats a destroyed Font as missing.
            // ApplicationSettings.Theme must already be set up whenever no font is passed.
            Font = font ? font : ApplicationSettings.Theme.UiStyle.RegularUiFont;
        }

    }
}
