/*
 * Hosts the minimap panel: zoom buttons, a size toggle, a scale ruler and latitude/longitude
 * labels placed around the minimap's centre. InitWidget wires button clicks to the camera manager,
 * ties redraws to visibility changes, widget open and size tweens, and updates the labels and
 * ruler whenever the minimap UI redraws. Each widget update hides the whole panel when the map
 * zoom is below 4 and shows the zoom buttons and size toggle only while the widget is hovered. A
 * click on the minimap turns the offset from the minimap's centre into a camera move in the same
 * direction.
 */
using System;
using System.Globalization;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using PrimitiveUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MapObject = Dorvorio.Pres.MapObjects.MapObject;
using Vector3 = UnityEngine.Vector3;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.Minimap
{
    public class MinimapWidget : UiWidget
    {
        [Header("Minimap:")]
        [SerializeField] private Toggle _sizeToggle;
        [SerializeField] private RectTransform _minimapRectTr;
        [SerializeField] private Image _background;
        [SerializeField] private Image _minimapFrame;
        [SerializeField] private PrimitiveCanvas _crosshairCanvas;
        [SerializeField] private TMP_Text _latitudeText;
        [SerializeField] private TMP_Text _longitudeText;
        [SerializeField] private MinimapUi _minimapUi;
        [SerializeField] private Button _miniMapButton;

        [Header("Ruler:")]
        [SerializeField] private MapScaleRuler ScaleMapScaleRuler;

        [Header("Icons:")]
        [SerializeField] private Image iconContainer;
        [SerializeField] private Sprite _sizeToggleLarge;
        [SerializeField] private Sprite _sizeToggleSmall;

        [Header("Zoom buttons:")]
        [SerializeField] private Transform _zoomBtnsTransform;
        [SerializeField] private Image _zoomButtonBg;
        [SerializeField] private Button _zoomInButton;
        [SerializeField] private Button _zoomOutButton;

        private StrokeStyle _crosshairStyle;
        /// <summary>
        /// Side lengths for the two size-toggle states; _smallSize.x also serves as the reference
        /// width in MiniMapPan.
        /// </summary>
        private readonly Vector2 _smallSize = new Vector2(194, 194);
        private readonly Vector2 _largeSize = new Vector2(285, 285);

        /// <summary>
        /// Set by SetVisibility to the opposite of its argument.
        /// </summary>
        public bool HiddenBecauseOfZoom;

        /// <summary>
        /// Starts false; each change triggers Refresh, which redraws the minimap.
        /// </summary>
        public readonly BoolWatchable IsVisibleWatchable = new BoolWatchable(false);
        public BoolWatchable IsLarge = new BoolWatchable();

        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets");

        public MinimapUi MinimapUi => _minimapUi;

        /// <summary>
        /// Pivot at (0,0), the lower-left corner in RectTransform terms.
        /// </summary>
        protected override Vector2 PreferredPivot => Vector2.zero;

        #region Setup

        /// <inheritdoc />
        protected override UiWidget InitWidget()
        {
            _zoomInButton.onClick.AddListener(ZoomIn);
            _zoomOutButton.onClick.AddListener(ZoomOut);

            _sizeToggle.onValueChanged.AddListener(SetEnlarged);
            _miniMapButton.onClick.AddListener(MiniMapPan);

            IsVisibleWatchable.OnValueChanged += Refresh;

            MinimapUi.Init();
            MinimapUi.OnRedraw += UpdateUi;
            // Area and Position modes show the labels at the centre ratio; Points mode hides them,
            // and UpdateUi below leaves them hidden in that mode.
            MinimapUi.CurrentType.OnChanged += t =>
            {
                switch (t)
                {
                    case MinimapUi.RenderType.Area:
                    case MinimapUi.RenderType.Position:
                        UpdateLatLongTextPosition(true, MinimapUi.CenterRatio);
                        break;
                    case MinimapUi.RenderType.Points:
                        SetLatLongTextActive(false);
                        break;
                }
            };

            // Zoom-based visibility and hover controls are re-evaluated on every widget update.
            OnUpdate += UpdateVisibility;
            // Opening the widget redraws the minimap, as does the direct call below.
            OnOpen += () => Refresh();
            Refresh();
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        /// <inheritdoc />
        protected override void SetThemeInherited(IUiStyle style)
        {
            _minimapUi.SetTheme(style);

            _background.color = style.UiDark;
            _minimapFrame.color = style.UiDark;
            _latitudeText.StyleText(TextType.TinyLabel);
            _longitudeText.StyleText(TextType.TinyLabel);

            ScaleMapScaleRuler.ScaleRuler.GetComponent<Image>().color = style.UiMainFontColor;
            ScaleMapScaleRuler.Left.GetComponent<Image>().color = style.UiMainFontColor;
            ScaleMapScaleRuler.Right.GetComponent<Image>().color = style.UiMainFontColor;
            ScaleMapScaleRuler.RulerText.StyleText(TextType.TinyLabel);

            _zoomInButton.targetGraphic.color = style.IconColor;
            _zoomOutButton.targetGraphic.color = style.IconColor;

            _sizeToggle.StyleIconToggle(style, false, false, false);
            ComponentStyling.SetSelectableColors(_zoomInButton, SelectableStyle.Icon);
            ComponentStyling.SetSelectableColors(_zoomOutButton, SelectableStyle.Icon);
            _zoomButtonBg.color = style.UiDark;

            // The crosshair stroke is rebuilt from the theme, 0.5 wide in absolute units.
            _crosshairStyle = new StrokeStyle(style.UiActivePrimary, .5f, StrokeScaleMode.Absolute);
        }

        private void UpdateVisibility()
        {
            // Visible at zoom 4 or more; at 3.9 the background and zoom buttons are hidden and the
            // watchable turns false.
            SetVisibility(!(MapManager.Instance.CurrentMapZoom < 4f));
            // Runs after SetVisibility, so hovering alone decides the zoom buttons' final state in
            // each update.
            SetVisible(_zoomBtnsTransform, IsHovered);
            SetVisible(_sizeToggle, IsHovered);
        }

        private void ZoomIn()
        {
            CameraManager.Instance.Zoom(1f);
        }

        private void ZoomOut()
        {
            CameraManager.Instance.Zoom(-1f);
        }

        private void MiniMapPan()
        {
            // Screen x/y are placed on the x/z plane with y set to 0, so Distance and the
            // direction measure the flat pixel offset from the minimap's pivot to the cursor.
            Vector3 elementWorldPos = new Vector3(_minimapRectTr.position.x, 0, _minimapRectTr.position.y);
            Vector3 mouseWorldPos = new Vector3(InputHandler.MousePosition.x, 0, InputHandler.MousePosition.y);

            var distance = Vector3.Distance(elementWorldPos, mouseWorldPos);
            var direction = (mouseWorldPos - elementWorldPos).normalized;

            // The 3.75 factor is scaled by the small width against the current width, e.g. 194 /
            // 285 when enlarged, as the pixel distance already grows with the size, so a click at
            // the same relative spot moves the camera by the same world amount at either size.
            distance *= 3.75f * ((_smallSize.x/base.gameObject.RectTr().sizeDelta.x));

            // Target position: camera position plus the scaled distance along the click direction.
            // Example at small size: offset (30, 40) gives distance 50 and direction (0.6, 0,
            // 0.8); 50 × 3.75 = 187.5, divided by a canvas scale of 1 and a minimap scale of 1,
            // moves the camera 187.5 units.
            var moveDistance = (CameraManager.Instance.MapCamera.Position + ((distance / MainCanvas.CanvasScale) / MapManager.Instance.MiniMap.gameObject.transform.localScale.x) * direction);
            CameraManager.Instance.MapCamera.RepositionCameraAnimated(moveDistance);
        }

        /// <summary>
        /// Public entry point that also drives the visibility watchable, which redraws the minimap
        /// on change.
        /// </summary>
        public void SetVisibility(bool isVisible)
        {
            HiddenBecauseOfZoom = !isVisible;
            SetVisible(_background, isVisible);
            SetVisible(_zoomBtnsTransform, isVisible);
            IsVisibleWatchable.Value = isVisible;
        }

        private void SetVisible(Component component, bool isVisible)
        {
            component.gameObject.SetActive(isVisible);
        }

        private void UpdateUi()
        {
            // The ruler and the labels follow each minimap redraw.
            ScaleMapScaleRuler.UpdateRuler();

            if (_minimapUi.CurrentType.Value != MinimapUi.RenderType.Points)
            {
                UpdateLatLongTextPosition(true, MinimapUi.CenterRatio);
            }

            var geoPosition = CameraManager.Instance.ActiveCamera.GeoPosition;
            // Two decimals with the invariant culture, so 52.516 becomes "52.52" with a dot under
            // any locale.
            _latitudeText.text = Math.Round(geoPosition.x, 2).ToString(CultureInfo.InvariantCulture);
            _longitudeText.text = Math.Round(geoPosition.y, 2).ToString(CultureInfo.InvariantCulture);
        }

        private void Refresh()
        {
            MapManager.Instance.MiniMap.UpdateMinimap();
        }

        private void SetEnlarged(bool isEnlarged)
        {
            // Tweens the widget size over 0.2 seconds and redraws the minimap on every tween step;
            // IsLarge changes immediately, before the tween ends.
            RectTr.DOSizeDelta(isEnlarged ? _largeSize : _smallSize, 0.2f).OnUpdate(Refresh);
            IsLarge.Value = isEnlarged;

            if (isEnlarged)
            {
                iconContainer.sprite = _sizeToggleLarge;
            }
            else
            {
                iconContainer.sprite = _sizeToggleSmall;
            }
        }

        private void UpdateLatLongTextPosition(bool visible, Vector2 centerRation)
        {
            SetLatLongTextActive(visible);

            if (!visible)
            {
                return;
            }

            Vector2 size = _minimapRectTr.rect.size;
            // Latitude label sits at the centre's x offset plus 5 px; with ratio (0.5, 0.5) and a
            // 194-wide rect it lands at (102, 0).
            _latitudeText.rectTransform.anchoredPosition = Vector2.right * centerRation.x * size.x + Vector2.right * 5;
            // Longitude label sits at the centre's y offset, 5 px to the left; the same example
            // gives (-5, 97).
            _longitudeText.rectTransform.anchoredPosition = Vector2.up * centerRation.y * size.y + Vector2.left * 5;
        }

        private void SetLatLongTextActive(bool active)
        {
            _latitudeText.gameObject.SetActive(active);
            _longitudeText.gameObject.SetActive(active);
        }

        /// <inheritdoc />
        public override WidgetPrefs GetDefaultPrefs()
        {
            // Same settings as the other widgets' defaults except the position vector, here (0,
            // 0.1).
            return new WidgetPrefs(true, false, new Vector2(0, 0.1f));
        }

        #endregion
    }
}
