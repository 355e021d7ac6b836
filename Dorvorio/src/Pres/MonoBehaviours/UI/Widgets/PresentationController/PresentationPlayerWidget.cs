/*
 * Provides a widget with four buttons that move the current presentation to its first, previous,
 * next or last slide. InitWidget wires each button to the matching call on the presentation
 * manager and then applies the current theme. Theming colors every button under the container the
 * same way and assigns shared icons: first and last use one sprite, previous and next another.
 */
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.PresentationController
{
    public class PresentationPlayerWidget : UiWidget
    {
        [SerializeField] private RectTransform _buttonsContainer;
        [SerializeField] private Button _firstButton;
        [SerializeField] private Button _previousButton;
        [SerializeField] private Button _nextButton;
        [SerializeField] private Button _lastButton;

        /// <summary>
        /// When the widget closes it targets the "Widgets" menu button in the main taskbar.
        /// </summary>
        protected override RectTransform ClosingTarget =>
            UiWidget.MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets");

        protected override UiWidget InitWidget()
        {
            // The manager instance is read once here, and the listeners keep calling that same
            // instance afterwards.
            var presMan = PresentationManager.Instance;
            _firstButton.onClick.AddListener(() => presMan.ActivateFirstSlide());
            _previousButton.onClick.AddListener(() => presMan.ActivatePreviousSlide());
            _nextButton.onClick.AddListener(() => presMan.ActivateNextSlide());
            _lastButton.onClick.AddListener(() => presMan.ActivateLastSlide());

            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            // Make all buttons the same color
            var buttons = _buttonsContainer.GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                button.GetComponent<Image>().color = style.Button;
                button.SetSelectableColors(SelectableStyle.Icon);
            }

            // Each icon lives on the button's first child, so the prefab must keep that hierarchy.
            _firstButton.transform.GetChild(0).GetComponent<Image>().sprite = style.UiIcons.FirstLast;
            _previousButton.transform.GetChild(0).GetComponent<Image>().sprite = style.UiIcons.NextPrevious;
            _nextButton.transform.GetChild(0).GetComponent<Image>().sprite = style.UiIcons.NextPrevious;
            _lastButton.transform.GetChild(0).GetComponent<Image>().sprite = style.UiIcons.FirstLast;
        }

        public override Models.ApplicationSettings.Layout.WidgetPrefs GetDefaultPrefs() => 
            new Models.ApplicationSettings.Layout.WidgetPrefs(false, false, new Vector2(0.5f, 0.2f));
    }
}
