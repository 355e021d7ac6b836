/*
 * Serves as the editable store of one theme: palette colours, TextMeshPro and legacy fonts, text
 * sizes, the map setup with its cluster styling, and the logo. Each value is exposed through a
 * get-only property. ThemeFromScriptableObject wraps an instance, forwards these properties and
 * builds text styles from the fonts and sizes when it is constructed. Field initialisers only seed
 * a newly created asset; once the asset is saved, its stored values win.
 */
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// Theme asset: palette, fonts, text sizes, logo and the theme's map setup, set in the
    /// inspector. The colour defaults are the dark theme's; a light theme asset overrides them.
    /// Read through ThemeFromScriptableObject.
    /// </summary>
    [CreateAssetMenu(menuName = "Dorrevia/Theme/Theme")]
    public class ScriptableTheme : ScriptableObject
    {
        [Header("Palette")]
        [SerializeField] private Color _uiDark = ColorTools.FromHex("1B1D22");
        [SerializeField] private Color _uiMediumDark = ColorTools.FromHex("23262C");
        [SerializeField] private Color _uiMedium = ColorTools.FromHex("2C3038");
        [SerializeField] private Color _uiLight = ColorTools.FromHex("3C414B");
        [SerializeField] private Color _uiMainFontColor = ColorTools.FromHex("E6E8EB");
        [SerializeField] private Color _uiActiveFontColor = Color.white;
        [SerializeField] private Color _uiActivePrimary = ColorTools.FromHex("2F80ED");
        [SerializeField] private Color _uiActiveSecondary = ColorTools.FromHex("1C5FB8");
        [SerializeField] private Color _uiBorderColor = ColorTools.FromHex("4A505C");
        [SerializeField] private Color _uiDropShadowColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Color _iconColor = ColorTools.FromHex("BFC4CC");
        [SerializeField] private Color _button = ColorTools.FromHex("353A44");
        [SerializeField] private Color _widgetBackgroundColor = ColorTools.FromHex("1B1D22E6");
        [SerializeField] private Color _uiBlue = ColorTools.FromHex("409CFF");
        [SerializeField] private Color _uiGreen = ColorTools.FromHex("4CAF50");
        [SerializeField] private Color _uiYellow = ColorTools.FromHex("F2C94C");
        [SerializeField] private Color _uiOrange = ColorTools.FromHex("F2994A");
        [SerializeField] private Color _uiRed = ColorTools.FromHex("EB5757");

        [Header("Fonts")]
        [SerializeField] private TMP_FontAsset _regularUiFontTmp;
        [SerializeField] private TMP_FontAsset _mediumUiFontTmp;
        [SerializeField] private TMP_FontAsset _boldUiFontTmp;
        [SerializeField] private TMP_FontAsset _regularMapFontTmp;
        [SerializeField] private Font _regularUiFont;

        /// <summary>
        /// Font sizes of the text types; Menu and the headers use the medium font, the others the
        /// regular one.
        /// </summary>
        [Header("Font sizes")]
        [SerializeField] private int _regularFontSize = 11;
        [SerializeField] private int _menuFontSize = 12;
        [SerializeField] private int _tinyLabelFontSize = 8;
        [SerializeField] private int _smallLabelFontSize = 9;
        /// <summary>
        /// The sizes are plain ints copied into each TextStyle when a ThemeFromScriptableObject is
        /// built. Changing them on the asset afterwards does not reach a theme already constructed.
        /// </summary>
        [SerializeField] private int _header2FontSize = 16;
        [SerializeField] private int _header3FontSize = 14;

        [Header("Map")]
        [SerializeField] private ScriptableMapSetup _mapSetup;
        [SerializeField] private TMP_FontAsset _regularLabelFont;
        [SerializeField] private TMP_FontAsset _boldLabelFont;
        /// <summary>
        /// By default the cluster label is white and the cluster outline is white at 80 % opacity.
        /// </summary>
        [SerializeField] private Color _clusterLabelColor = Color.white;
        [SerializeField] private Color _clusterFillColor = ColorTools.FromHex("2F80EDCC");
        [SerializeField] private Color _clusterOutlineColor = new Color(1f, 1f, 1f, 0.8f);

        [Header("Branding")]
        [SerializeField] private Sprite _logo;

        /// <summary>
        /// These properties only read the fields, so the asset cannot be changed through them at
        /// runtime.
        /// </summary>
        public Color UiDark => _uiDark;
        public Color UiMediumDark => _uiMediumDark;
        public Color UiMedium => _uiMedium;
        public Color UiLight => _uiLight;
        public Color UiMainFontColor => _uiMainFontColor;
        public Color UiActiveFontColor => _uiActiveFontColor;
        public Color UiActivePrimary => _uiActivePrimary;
        public Color UiActiveSecondary => _uiActiveSecondary;
        public Color UiBorderColor => _uiBorderColor;
        public Color UiDropShadowColor => _uiDropShadowColor;
        public Color IconColor => _iconColor;
        public Color Button => _button;
        public Color WidgetBackgroundColor => _widgetBackgroundColor;
        public Color UiBlue => _uiBlue;
        public Color UiGreen => _uiGreen;
        public Color UiYellow => _uiYellow;
        public Color UiOrange => _uiOrange;
        public Color UiRed => _uiRed;
        public TMP_FontAsset RegularUiFontTmp => _regularUiFontTmp;
        public TMP_FontAsset MediumUiFontTmp => _mediumUiFontTmp;
        public TMP_FontAsset BoldUiFontTmp => _boldUiFontTmp;
        public TMP_FontAsset RegularMapFontTmp => _regularMapFontTmp;
        public Font RegularUiFont => _regularUiFont;
        public int RegularFontSize => _regularFontSize;
        public int MenuFontSize => _menuFontSize;
        public int TinyLabelFontSize => _tinyLabelFontSize;
        public int SmallLabelFontSize => _smallLabelFontSize;
        public int Header2FontSize => _header2FontSize;
        public int Header3FontSize => _header3FontSize;
        public ScriptableMapSetup MapSetup => _mapSetup;
        public TMP_FontAsset RegularLabelFont => _regularLabelFont;
        public TMP_FontAsset BoldLabelFont => _boldLabelFont;
        public Color ClusterLabelColor => _clusterLabelColor;
        public Color ClusterFillColor => _clusterFillColor;
        public Color ClusterOutlineColor => _clusterOutlineColor;
        public Sprite Logo => _logo;
    }
}
