/*
 * Adapts a ScriptableTheme to ITheme, IUiStyle and IMapStyle, with one object serving all three.
 * Colours, fonts and label settings are read from the asset on each access. The text styles are
 * built once in the constructor, and the map setup on first use. Sprite sets and the environment
 * icon come from static application state and not from the asset, so switching theme does not
 * change them.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// A theme read from a theme asset; it is its own UI and map style. Palette, fonts and sizes
    /// come from the asset. The sprite sets are the scene's, shared by all themes, as
    /// LocalApplicationSettings holds them, and the environment icon is the build's.
    /// </summary>
    public class ThemeFromScriptableObject : ITheme, IUiStyle, IMapStyle
    {
        private readonly ScriptableTheme _theme;
        private MapSetup _themeMapSetup;

        /// <summary>
        /// index is stored as given, with no check. The constructor reads the asset's fonts and
        /// sizes at once, so a null theme throws here.
        /// </summary>
        public ThemeFromScriptableObject(ScriptableTheme theme, int index)
        {
            _theme = theme;
            Index = index;
            // Each TextType maps to one font and size. For example, Header2 gets the medium font
            // at the asset's Header2FontSize, 16 by default. A type left out of this table has no
            // style.
            TextStyling = new TextStyling(new Dictionary<TextType, TextStyle>
            {
                { TextType.Regular, new TextStyle(theme.RegularUiFontTmp, theme.RegularFontSize) },
                { TextType.Menu, new TextStyle(theme.MediumUiFontTmp, theme.MenuFontSize) },
                { TextType.TinyLabel, new TextStyle(theme.RegularUiFontTmp, theme.TinyLabelFontSize) },
                { TextType.SmallLabel, new TextStyle(theme.RegularUiFontTmp, theme.SmallLabelFontSize) },
                { TextType.Header2, new TextStyle(theme.MediumUiFontTmp, theme.Header2FontSize) },
                { TextType.Header3, new TextStyle(theme.MediumUiFontTmp, theme.Header3FontSize) }
            });
        }

        /// <summary>
        /// Both style views return this object, so callers holding UiStyle and callers holding
        /// MapStyle see the same values.
        /// </summary>
        public IUiStyle UiStyle => this;
        public IMapStyle MapStyle => this;
        public int Index { get; }

        public Color UiDark => _theme.UiDark;
        public Color UiMediumDark => _theme.UiMediumDark;
        public Color UiMedium => _theme.UiMedium;
        public Color UiLight => _theme.UiLight;
        public Color UiMainFontColor => _theme.UiMainFontColor;
        public Color UiActiveFontColor => _theme.UiActiveFontColor;
        public Color UiActivePrimary => _theme.UiActivePrimary;
        public Color UiActiveSecondary => _theme.UiActiveSecondary;
        public Color UiBorderColor => _theme.UiBorderColor;
        public Color UiDropShadowColor => _theme.UiDropShadowColor;
        public Color IconColor => _theme.IconColor;
        public Color Button => _theme.Button;
        public Color WidgetBackgroundColor => _theme.WidgetBackgroundColor;
        public Color UiBlue => _theme.UiBlue;
        public Color UiGreen => _theme.UiGreen;
        public Color UiYellow => _theme.UiYellow;
        public Color UiOrange => _theme.UiOrange;
        public Color UiRed => _theme.UiRed;

        public TMP_FontAsset RegularUiFontTmp => _theme.RegularUiFontTmp;
        public TMP_FontAsset MediumUiFontTmp => _theme.MediumUiFontTmp;
        public TMP_FontAsset BoldUiFontTmp => _theme.BoldUiFontTmp;
        public TMP_FontAsset RegularMapFontTmp => _theme.RegularMapFontTmp;
        public Font RegularUiFont => _theme.RegularUiFont;
        public TextStyling TextStyling { get; }

        public Sprite Logo => _theme.Logo;
        /// <summary>
        /// These read static settings on every access, so they follow whatever the scene or
        /// application settings hold at that moment.
        /// </summary>
        public Sprite EnvironmentIcon => SceneInitBase.CurrentEnvironmentIcon;
        public UserInterfaceIconSet UiIcons => LocalApplicationSettings.UiIcons;
        public DataTypeIconSet DataTypeIcons => LocalApplicationSettings.DataTypeIcons;
        public UserInterfaceElements UiElements => LocalApplicationSettings.UiElements;

        /// <summary>
        /// ??= builds the MapSetup on the first read and returns the cached one after that. It is
        /// built from the asset's map setup as it is at that moment.
        /// </summary>
        public MapSetup ThemeMapSetup => _themeMapSetup ??= new MapSetup(_theme.MapSetup);
        public TMP_FontAsset RegularLabelFont => _theme.RegularLabelFont;
        public TMP_FontAsset BoldLabelFont => _theme.BoldLabelFont;
        public Color ClusterLabelColor => _theme.ClusterLabelColor;
        public Color ClusterFillColor => _theme.ClusterFillColor;
        public Color ClusterOutlineColor => _theme.ClusterOutlineColor;
    }
}
