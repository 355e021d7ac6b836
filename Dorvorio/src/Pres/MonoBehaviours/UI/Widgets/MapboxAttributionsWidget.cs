/*
 * Shows the fixed map credit line in a themed widget and opens the attribution page in the default
 * browser when clicked. It subscribes to no outside event, so it has nothing to unhook on destroy.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets
{
    /// <summary>
    /// The credits the map tiles require; clicking them opens the attribution page.
    /// </summary>
    public class MapboxAttributionsWidget : UiWidget
    {
        private const string Attribution = "© Mapbox © OpenStreetMap";
        private const string AttributionUrl = "https://www.mapbox.com/about/maps/";

        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Button _button;

        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton(nameof(WidgetType.Widgets));

        protected override UiWidget InitWidget()
        {
            // The credit text is set in code, next to the URL constant, and not in the inspector.
            _text.text = Attribution;
            _button.onClick.AddListener(() => Application.OpenURL(AttributionUrl));
            // The current theme's background and text style are applied once here at init.
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _background.color = style.WidgetBackgroundColor;
            _text.StyleText(TextType.Regular);
        }
    }
}
