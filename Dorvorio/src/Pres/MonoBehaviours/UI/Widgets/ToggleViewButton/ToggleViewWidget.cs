/*
 * Provides a widget with one button per camera view (well, UTM, map, globe) that switches the
 * camera manager to that view with an animated transition. InitWidget wires the buttons, shows the
 * current view at once and then subscribes to the manager's view-type watchable, so the buttons
 * follow changes from any source. The subscription is removed when the widget is destroyed.
 * SetActiveButton hides the whole widget in the wellbore view, lets the map and globe buttons be
 * clicked only from views that may switch to them, and shows an indicator child on the button of
 * the current view.
 */
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.ToggleViewButton
{
    public class ToggleViewWidget : UiWidget
    {
        [SerializeField] private Button _setWellViewBtn;
        [SerializeField] private Button _setUtmViewBtn;
        [SerializeField] private Button _setMapViewBtn;
        [SerializeField] private Button _setGlobeViewBtn;
        /// <summary>
        /// Background behind the buttons; the theme sets it to the dark UI color at 80% alpha.
        /// </summary>
        [SerializeField] private Image _BgImage;
        public CanvasGroup CanvasGroup;

        protected override RectTransform ClosingTarget => UiWidget.MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets");

        /// <summary>
        /// Reference to the camera manager, used throughout this file
        /// </summary>
        private CameraManager CameraManager => CameraManager.Instance;
        
        /// <summary>
        /// Zoom limit for the UTM view
        /// </summary>
        private const int UtmValidZoomLimit = 9;
        
        protected override UiWidget InitWidget()
        {
            _setWellViewBtn.onClick.AddListener(SetWellView);
            _setUtmViewBtn.onClick.AddListener(SetUtmView);
            _setMapViewBtn.onClick.AddListener(SetMapView);
            _setGlobeViewBtn.onClick.AddListener(SetGlobeView);

            // Applies the current state before subscribing, because OnChanged fires only on later
            // changes.
            SetActiveButton(CameraManager.Instance.CurrentViewType);

            var viewType = CameraManager.Instance.CurrentViewType;
            viewType.OnChanged += SetActiveButton;
            // Removes the handler on destroy, so the watchable does not call SetActiveButton on a
            // destroyed widget.
            OnDestroying += () => viewType.OnChanged -= SetActiveButton;
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _BgImage.color = style.UiDark.Alpha(0.8f);

            foreach (var button in new[]{_setUtmViewBtn, _setMapViewBtn, _setGlobeViewBtn, _setWellViewBtn})
            {
                button.SetSelectableColors(SelectableStyle.Icon);
                // The two images under each button's first child (the indicator toggled in
                // SetActiveButton) are tinted with the active color at 20% alpha.
                button.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = style.UiActivePrimary.Alpha(0.2f);
                button.transform.GetChild(0).GetChild(1).GetComponent<Image>().color = style.UiActivePrimary.Alpha(0.2f);
            }
        }

        /// <summary>
        /// Sets the active the button based on selected view
        /// </summary>
        private void SetActiveButton(ViewType viewMode)
        {
            // In the wellbore view the whole widget is deactivated, while the subscription stays
            // in place so it can show itself again when the view changes.
            gameObject.SetActive(viewMode != ViewType.Wellbore);
            // The map button can be clicked only from UTM or globe, and the globe button only from
            // map; the UTM and well buttons are not changed here.
            _setMapViewBtn.interactable = viewMode == ViewType.Utm || viewMode == ViewType.Globe;
            _setGlobeViewBtn.interactable = viewMode == ViewType.Map;
            // Only the button of the current view shows its first child, which marks it as the
            // active view.
            _setWellViewBtn.transform.GetChild(0).gameObject.SetActive(viewMode == ViewType.Wellbore);
            _setUtmViewBtn.transform.GetChild(0).gameObject.SetActive(viewMode == ViewType.Utm);
            _setMapViewBtn.transform.GetChild(0).gameObject.SetActive(viewMode == ViewType.Map);
            _setGlobeViewBtn.transform.GetChild(0).gameObject.SetActive(viewMode == ViewType.Globe);
           
        }

        /// <summary>
        /// Button method to set everything to map view
        /// </summary>
        public void SetMapView() => CameraManager.ActivateCamera(CameraManager.MapCamera, animateTransition: true);

        /// <summary>
        /// Button method to set everything to globe view
        /// </summary>
        public void SetGlobeView() => CameraManager.ActivateCamera(CameraManager.GlobeCamera, animateTransition: true);

        /// <summary>
        /// Button method to set everything to utm view
        /// </summary>
        public void SetUtmView() => CameraManager.ActivateCamera(CameraManager.UtmCamera, animateTransition: true);

        /// <summary>
        /// Button method to set everything to well view
        /// </summary>
        private void SetWellView() => CameraManager.ActivateCamera(CameraManager.WellpathCamera, animateTransition: true);
    }
}
