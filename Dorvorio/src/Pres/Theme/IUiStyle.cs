using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// The interface's part of a theme: the palette, fonts, text styling and the sprite sets the
    /// UI draws with. Backgrounds go from UiDark through UiMediumDark and UiMedium to UiLight.
    /// </summary>
    public interface IUiStyle
    {
        Color UiDark { get; }
        Color UiMediumDark { get; }
        Color UiMedium { get; }
        Color UiLight { get; }
        Color UiMainFontColor { get; }
        Color UiActiveFontColor { get; }
        Color UiActivePrimary { get; }
        Color UiActiveSecondary { get; }
        Color UiBorderColor { get; }
        Color UiDropShadowColor { get; }
        Color IconColor { get; }
        Color Button { get; }
        Color WidgetBackgroundColor { get; }
        Color UiBlue { get; }
        Color UiGreen { get; }
        Color UiYellow { get; }
        Color UiOrange { get; }
        Color UiRed { get; }

        TMP_FontAsset RegularUiFontTmp { get; }
        TMP_FontAsset MediumUiFontTmp { get; }
        TMP_FontAsset BoldUiFontTmp { get; }
        TMP_FontAsset RegularMapFontTmp { get; }
        Font RegularUiFont { get; }
        TextStyling TextStyling { get; }

        Sprite Logo { get; }
        /// <summary>
        /// The icon of the build's environment (development, beta or production).
        /// </summary>
        Sprite EnvironmentIcon { get; }
        UserInterfaceIconSet UiIcons { get; }
        DataTypeIconSet DataTypeIcons { get; }
        UserInterfaceElements UiElements { get; }
    }
}
