/*
 * Keeps the map scale bar in step with the camera and the preferred unit. It redraws on each
 * camera change and on opening, and it skips the work while closed or before the camera manager is
 * ready.
 */
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets
{
    /// <summary>
    /// A scale bar for the map, redrawn when the camera moves, in the unit chosen in the
    /// preferences.
    /// </summary>
    public class MapRulerWidget : UiWidget
    {
        [SerializeField] private Image _background;
        [SerializeField] private MapScaleRuler _ruler;

        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton(nameof(WidgetType.Widgets));

        protected override UiWidget InitWidget()
        {
            CameraManager.OnCameraChanged += RefreshRuler;
            // CameraManager's event outlives this widget, so the handler is removed when the
            // widget is destroyed.
            OnDestroying += () => CameraManager.OnCameraChanged -= RefreshRuler;
            // Camera changes are ignored while the widget is closed, so opening redraws to catch
            // up.
            OnOpen += RefreshRuler;
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            RefreshRuler();
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _background.color = style.WidgetBackgroundColor;
            _ruler.RulerText.StyleText(TextType.Regular);
        }

        private void RefreshRuler()
        {
            if (!IsOpen || !CameraManager.IsInitialized)
                return;

            // The unit is read from the preferences on every redraw, so a changed preference shows
            // at the next camera move or opening.
            _ruler._currentUnit = (RulerExtensions.Units)ApplicationSettings.UserPreferences.MapRulerUnit;
            _ruler.UpdateRuler();
        }
    }
}
