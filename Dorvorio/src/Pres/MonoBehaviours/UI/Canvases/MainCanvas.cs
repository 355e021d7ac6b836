/*
 * Root UI canvas that initializes its child widgets, themes them, and keeps the main taskbar and
 * the modals container in the right draw order. That order follows the TaskbarOverModals
 * watchable. RefreshTaskbarOrder computes it from hover and mouse-move state, SetTaskbarOrder
 * applies each change by swapping two sibling indices, and OnModalOpen resets it for each modal's
 * taskbar setting. OnTaskbarHeightChanged reserves room for the taskbar in the panel and modal
 * areas. The ruler frame's visibility is kept as the user's choice apart from its shown state, so
 * a view change can hide the frame without losing that choice.
 */
using System;
using DG.Tweening;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.ApplicationSettings.UserPreferences;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Shared;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases.MainCanvasUtility;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.RulerFrame;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.Notifications;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView;
using Dorvorio.Pres.MonoBehaviours.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases
{
    public class MainCanvas : MonoBehaviour
    {
        [Header("Root objects")]
        [SerializeField] private DockGroup _dockedPanelsRoot;
        public DockGroup DockedPanelsRoot => _dockedPanelsRoot;
        
        [SerializeField] private RectTransform _freePanelsRoot;
        public RectTransform FreePanelsRoot => _freePanelsRoot;
        
        [SerializeField] private RectTransform _closedPanelsRoot;
        public RectTransform ClosedPanelsRoot => _closedPanelsRoot;

        [SerializeField] private UiEmptySpace _uiEmptySpace;
        public UiEmptySpace UiEmptySpace => _uiEmptySpace;

        [Space] public RectTransform UiFront = null;
        public MainTaskbar MainTaskbar = null;
        public ModalsContainer ModalsContainer = null;
        public PopupsContainer PopupsContainer;
        public RectTransform UiBehind = null;
        public FadeableElement WidgetContainer;
        private RectTransform _rectTr;
        /// <summary>
        /// Looked up on first use and cached in _rectTr afterwards.
        /// </summary>
        public RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>());
        
        public NotificationsLayout Notifications = null;
        
        [SerializeField] private RectTransform _innerMapContainer;
        [SerializeField] private MapRulerFrame _mapRulerFrame;
        
        [Header("Utility")]
        public HoveredMapObjectList HoveredMapObjectList = null;
        public Tooltip Tooltip = null;
        public GameObject GraphTooltip = null;
        public TMP_Text HiddenTextOverlay = null;
        public WhereDidItGo WhereDidItGo = null;
        public DeleteWarning DeleteWarning = null;
        private DockHighlight _dockHighlight;
        public ClusterController ClusterController = null;
        public ToolEditIndicator ToolEditIndicator = null;
        public InternetConnectionMessageUi InternetConnectionMessage = null;
        public PopupNotification PopupNotification = null;
        
        [Header("Views UI overlay")]
        public ScreenOverlay WellViewScreenOverlay = null;
        public PolygonEditViewUi PolygonEditView = null;
        public event Action OnScreenResize;
        /// <summary>
        /// True while the taskbar should draw above the modals. Every change is applied by
        /// SetTaskbarOrder, which is subscribed in Init.
        /// </summary>
        public readonly BoolWatchable TaskbarOverModals = new BoolWatchable();
        
        private CanvasScaler _canvasScaler;
        /// <summary>
        /// Set only while an open modal uses OverlayOnMouseMove, which lets mouse movement raise
        /// the taskbar over that modal.
        /// </summary>
        private bool _orderTaskbarOnMouseMove = false;        
        public bool MapRulerFrameOn => _mapRulerFrame.gameObject.activeSelf;
        /// <summary>
        /// The user's chosen ruler frame visibility. It can differ from MapRulerFrameOn while a
        /// non-map view hides the frame.
        /// </summary>
        private bool _rulerFrameActive;

        private CanvasScaler CanvasScaler => _canvasScaler ??= GetComponent<CanvasScaler>();
        /// <summary>
        /// First of the two sibling indices that the taskbar and modals container swap between.
        /// Whichever gets _backIndex + 1 is drawn above the other, since later siblings render on
        /// top in Unity UI.
        /// </summary>
        private int _backIndex = 2;
        /// <summary>
        /// Static copy of the canvas's x scale, refreshed on every dimension change so other code
        /// can read it without a MainCanvas reference.
        /// </summary>
        public static float CanvasScale = 1f;
        
        public MainCanvas Init()
        {
            UiEmptySpace.Init();
            MainTaskbar.Init();
            HoveredMapObjectList.gameObject.SetActive(false);
            Tooltip.Init();
            DockedPanelsRoot.Init(AlignmentAxis.Horizontal);

            ClusterController.Init();
            Notifications.BaseInit();
            _mapRulerFrame.BaseInit();
            PopupNotification.Init();
            ToolEditIndicator.HideIndicator();
            InternetConnectionMessage.BaseInit();
            
            PolygonEditView.gameObject.SetActive(false);
            
            ModalsContainer.Init();
            // Subscribed after ModalsContainer.Init, then called once with null so the taskbar
            // starts in its no-modal state.
            ModalsContainer.CurrentOpenModal.OnChanged += OnModalOpen;
            OnModalOpen(null);
            
            TaskbarOverModals.OnChanged += SetTaskbarOrder;
            // A change in either hover or mouse-move visibility recomputes TaskbarOverModals.
            MainTaskbar.IsHovered.OnValueChanged += RefreshTaskbarOrder;
            InputHandler.Instance.MouseMoveGraphicsVisible.OnValueChanged += RefreshTaskbarOrder;

            MainTaskbar.TotalTaskbarHeight.OnChanged += OnTaskbarHeightChanged;
            // Called once directly so the layout matches the current height before any change
            // event arrives.
            OnTaskbarHeightChanged(MainTaskbar.TotalTaskbarHeight);
            
            WhereDidItGo.gameObject.SetActive(false);
            DeleteWarning.gameObject.SetActive(false);
            HiddenTextOverlay.transform.parent.gameObject.SetActive(false);
            
            _dockHighlight = new DockHighlight().Init();

            UserPreferences userPreferences = ApplicationSettings.UserPreferences;
            SetCanvasSize(userPreferences.FontSize);
            SetRulerFrameVisible(userPreferences.DisplayMapRulerFrame);
            SetRulerFrameCoordinateFormatting(userPreferences.MapRulerFrameFormatting);
            // The UI is set for the current view now, and again on every later view change.
            SetViewUi((ViewType)CameraManager.Instance.CurrentViewType);
            CameraManager.Instance.CurrentViewType.OnChanged += SetViewUi;
            // Called directly to raise OnScreenResize and set CanvasScale once at startup.
            OnRectTransformDimensionsChange();
            
            // Theme changes after startup restyle everything through the same SetTheme used for
            // the initial theme.
            ApplicationSettings.OnSetTheme += theme => SetTheme(theme.UiStyle);
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        public void SetTheme([NotNull] IUiStyle style)
        {
            MainTaskbar.SetTheme(style);
            HoveredMapObjectList.SetTheme(style);
            Tooltip.SetTheme(style);
            
            GraphTooltip.GetComponent<Image>().color = style.UiDark.Alpha(0.8f);
            ComponentStyling.StyleText(GraphTooltip.transform.GetChild(0).GetComponent<TMP_Text>(), TextType.Regular);
            
            WhereDidItGo.SetTheme(style);
            
            HiddenTextOverlay.transform.parent.GetComponent<Image>().color = style.UiDark.Alpha(0.5f);
            HiddenTextOverlay.color = style.UiMainFontColor;
            
            InternetConnectionMessage.SetTheme(style);
            DeleteWarning.SetTheme(style);
            Notifications.SetTheme(style);
            _mapRulerFrame.SetTheme(style);
            PopupNotification.SetTheme(style);
            ToolEditIndicator.SetTheme(style);
            ModalsContainer.SetTheme(style);
            PopupsContainer.SetTheme(style);
            _dockHighlight.SetTheme(style);
            PolygonEditView.SetTheme(style);
        }

        private void SetViewUi(ViewType view)
        {
            bool inWellView = view == ViewType.Wellbore;
            WellViewScreenOverlay.gameObject.SetActive(inWellView);
            // Outside the Map view the frame is hidden; _rulerFrameActive keeps the user's choice,
            // so the frame comes back on returning to the map.
            SetRulerFrameVisible(view == ViewType.Map && _rulerFrameActive, false);
            // Widgets fade out in the wellbore view and fade back in for every other view.
            WidgetContainer.SetVisible(!inWellView);
        }

        /// <summary>
        /// Unity calls this message by name whenever the RectTransform's size changes, hence
        /// UsedImplicitly.
        /// </summary>
        [UsedImplicitly]
        private void OnRectTransformDimensionsChange()
        {
            OnScreenResize?.Invoke();
            CanvasScale = RectTr.localScale.x;
        }

        public void SetCanvasSize(float size)
        {
            // The scale factor is clamped to at least 1, so a request of 0.8 gives 1 while 1.25
            // stays 1.25. The clamped value is the one saved to preferences.
            var fontSize = Mathf.Max(1f, size);
            ApplicationSettings.UserPreferences.FontSize = fontSize;
            CanvasScaler.scaleFactor = fontSize;
            // Listeners are notified on the next frame after the new scale factor is set, not
            // immediately.
            InputHandler.Instance.CallNextFrame(() =>
            {
                OnScreenResize?.Invoke();
            });
        }
        
        private void OnTaskbarHeightChanged(float height)
        {
            // Moves the top edge of the free panels' parent down by the taskbar height; for
            // example, 40 gives offsetMax (0, -40). The taskbar itself is then sized to that same
            // height.
            _freePanelsRoot.parent.RectTr().offsetMax = Vector2.down * height;
            MainTaskbar.RectTr.sizeDelta = Vector2.up * height;
            
            // The modals area leaves the same band free only when the open modal wants the taskbar
            // Above it. Otherwise its offset is 0 and it covers the taskbar's area too.
            bool taskbarAboveModal = ModalsContainer.HasOpenModal && ModalsContainer.CurrentOpenModal.Value.Taskbar == ModalBase.TaskbarSettings.Above;
            ModalsContainer.RectTr.offsetMax = Vector2.down * (taskbarAboveModal ? height : 0);
        }
        
        private void OnModalOpen([CanBeNull] ModalBase modal)
        {
            // The newly opened modal can change whether the modals area leaves room for the
            // taskbar, so offsets are recomputed first.
            OnTaskbarHeightChanged(MainTaskbar.TotalTaskbarHeight);
            if (modal == null)
            {
                TaskbarOverModals.Value = false;
                ResetTaskbar();
                return;
            }

            // Each known setting starts with the taskbar not over the modals, and only
            // OverlayOnMouseMove lets later mouse movement raise it. Any other value throws.
            switch (modal.Taskbar)
            {
                case ModalBase.TaskbarSettings.Above:
                case ModalBase.TaskbarSettings.GoingToFront:
                    _orderTaskbarOnMouseMove = false;
                    TaskbarOverModals.Value = false;
                    break;
                case ModalBase.TaskbarSettings.OverlayOnMouseMove:
                    _orderTaskbarOnMouseMove = true;
                    TaskbarOverModals.Value = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ResetTaskbarOrder()
        {
            _orderTaskbarOnMouseMove = false;
            TaskbarOverModals.Value = false;
            // Recomputing right away keeps the taskbar over the modals if it is hovered now,
            // because hover alone is enough.
            RefreshTaskbarOrder();
        }
        
        private void SetTaskbarOrder(bool taskbarOverModals)
        {
            // To raise the taskbar, it is hidden at once and faded in, then placed one index above
            // the modals container.
            if (taskbarOverModals)
            {
                MainTaskbar.Fader.HideImmediate();
                MainTaskbar.Fader.SetVisible(true);
                ModalsContainer.RectTr.SetSiblingIndex(_backIndex);
                MainTaskbar.RectTr.SetSiblingIndex(_backIndex + 1);
            }
            else if (ModalsContainer.HasOpenModal && ModalsContainer.CurrentOpenModal.Value.Taskbar != ModalBase.TaskbarSettings.Above)
            {
                // With an open modal that does not keep the taskbar Above, the taskbar fades out
                // first and moves behind the modals only when the fade finishes.
                MainTaskbar.Fader.SetVisible(false, () =>
                {
                    // The value may have turned true again during the fade. In that case the newer
                    // order stands and this late reorder is skipped.
                    if (TaskbarOverModals.Value) return;
                    MainTaskbar.RectTr.SetSiblingIndex(_backIndex);
                    ModalsContainer.RectTr.SetSiblingIndex(_backIndex + 1);
                });
            }
            else
            {
                // With no open modal, or one with the taskbar Above, the taskbar goes straight
                // behind the modals container. In the Above case that container is already offset
                // clear of the taskbar band.
                MainTaskbar.RectTr.SetSiblingIndex(_backIndex);
                ModalsContainer.RectTr.SetSiblingIndex(_backIndex + 1);
            }
        }

        private void ResetTaskbar()
        {
            // Restores full visibility before recomputing order, since the fade-out path in
            // SetTaskbarOrder can leave the taskbar faded.
            MainTaskbar.Fader.ShowImmediate();
            ResetTaskbarOrder();
        }

        private void RefreshTaskbarOrder()
        {
            // && binds tighter than ||, so the value is true when the taskbar is hovered, or when
            // mouse-move ordering is on and mouse-move graphics are visible. For example, flag
            // off, graphics visible and not hovered gives false.
            TaskbarOverModals.Value =
                _orderTaskbarOnMouseMove && InputHandler.Instance.MouseMoveGraphicsVisible.Value || MainTaskbar.IsHovered.Value;
        }

        public void SetRulerFrameVisible(bool visible)
        {
            // This is the user-facing form: it always stores the choice in both the field and user
            // preferences.
            SetRulerFrameVisible(visible, true);
        }
        
        public void SetRulerFrameVisible(bool visible, bool saveToPrefs)
        {
            // With saveToPrefs false, as in view changes, only the frame and the map offset
            // change. The remembered choice and the preferences stay as they were.
            if (saveToPrefs) _rulerFrameActive = visible;
            // While the frame shows, the inner map container is offset by RulerSize on both axes;
            // when it is hidden, the offset is zero.
            _innerMapContainer.SetOffset(visible ? Vector2.one * MapRulerFrame.RulerSize : Vector2.zero);
            _mapRulerFrame.gameObject.SetActive(visible);
            if (saveToPrefs) ApplicationSettings.UserPreferences.DisplayMapRulerFrame = visible;
        }
        
        public void SetRulerFrameCoordinateFormatting(CoordinateFormatting formatting)
        {
            _mapRulerFrame.SetCoordinateFormatting(formatting);
            // Every call also saves the formatting to user preferences.
            ApplicationSettings.UserPreferences.MapRulerFrameFormatting = formatting;
        }
    }
}
