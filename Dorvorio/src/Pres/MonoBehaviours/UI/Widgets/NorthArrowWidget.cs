/*
 * Turns the north arrow about the screen axis by the active camera's rotation on every camera
 * change, and removes its handler when destroyed. Unlike the ruler, it refreshes whether open or
 * closed. It does nothing while no camera is active.
 */
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets
{
    /// <summary>
    /// An arrow pointing north, turned against the active camera's rotation.
    /// </summary>
    public class NorthArrowWidget : UiWidget
    {
        [SerializeField] private Image _background;
        [SerializeField] private Image _arrow;

        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton(nameof(WidgetType.Widgets));

        protected override UiWidget InitWidget()
        {
            CameraManager.OnCameraChanged += RefreshArrow;
            OnDestroying += () => CameraManager.OnCameraChanged -= RefreshArrow;
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            RefreshArrow();
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _background.color = style.WidgetBackgroundColor;
            _arrow.color = style.IconColor;
        }

        private void RefreshArrow()
        {
            var camera = CameraManager.Instance.ActiveCamera;
            if (camera == null)
                return;

            // Only z is set, in degrees as Unity's Euler angles take them. A CameraRotation of 90
            // gives the arrow a quarter turn counter-clockwise on screen.
            _arrow.rectTransform.localEulerAngles = new Vector3(0, 0, camera.CameraRotation);
        }
    }
}
