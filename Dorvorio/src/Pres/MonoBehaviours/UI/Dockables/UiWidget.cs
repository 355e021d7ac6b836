/*
 * A base for UI panels that the user can drag around inside a parent rect, fling so they slide,
 * and dock to an edge or corner of that parent. InitBase must run first: it creates the controller
 * (drag and close buttons), wires hover, drag, theme and resize events, then hands over to the
 * subclass's InitWidget. Each frame, Update either follows the mouse while dragged or slides with
 * falling speed after release, clamping to the parent and testing for docking. StickyBehaviour
 * picks a docking alignment from the widget's edge midpoints, and StickTo snaps the position and
 * pivot to it. Position is stored as a normalised anchor within the parent, and many refreshes are
 * deferred to the next frame through InputHandler.CallNextFrameId under string keys.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;
using static Self_Reference_Lib.Unity.RoundedUI.RoundedRect;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// Subclasses supply InitWidget and SetThemeInherited; Controller stays null until InitBase has
    /// run, so the members that use it need InitBase called first.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class UiWidget : HoverActionController, IPointerDownHandler
    {
        /// <summary> Optional background image that changes based on the widget's alignment </summary>
        [SerializeField, Header("Optional dynamic shape")]
        protected Image MatchAlignmentBg;
        
        /// <summary>
        /// True from Grab until Drop; while set, Update follows the mouse and SetBackgroundShape
        /// shows the ButtonFill sprite.
        /// </summary>
        private bool _isDragged;
        private bool _stickyValid;
        /// <summary>
        /// The alignment found by the latest StickyBehaviour call; Drag uses it to nudge the widget
        /// toward that side.
        /// </summary>
        private CornerAlignment _validStickAlignment;
        private Vector2 _dragOffset;
        /// <summary>
        /// Eased each dragged frame toward ten times _validStickAlignment.Vector(), and added to
        /// the mouse-driven position.
        /// </summary>
        private Vector2 _snapDragOffset;

        /// <summary>
        /// Static, so one cached main canvas is shared by every widget.
        /// </summary>
        private static MainCanvas _mainCanvas;
        private RectTransform _parent;
        
        private RectTransform _rectTr;
        private CanvasGroup _canvasGroup;
        private FadeableElement _fader;
        
        /// <summary>
        /// Sliding state: _slideSpeed is the distance moved in the last dragged frame, capped at
        /// _maxSlideSpeed, and _damping is subtracted from it on every sliding frame.
        /// </summary>
        private Vector2 _previousPosition;
        private Vector2 _slideDirection;
        private float _slideSpeed;
        private float _damping = 20;
        private float _maxSlideSpeed = 1000;

        /// <summary>
        /// Set to None on Grab and to the target on StickTo; SetBackgroundShape listens to it.
        /// </summary>
        public SWatchable<CornerAlignment> VisualAlignment = new SWatchable<CornerAlignment>();

        public Action OnOpen;
        public Action OnClose;
        public Action OnUpdate;
        public Action<CornerAlignment> OnStick;
        public Action OnUnstick;
        public Action<bool> OnOpenUpdated;

        public Action OnDestroying;

        /// <summary>
        /// Static and shared by every widget; each InitBase adds one handler and removes it again
        /// through OnDestroying.
        /// </summary>
        [SpaceAttribute (10)]
        private static Action OnResetControllers;
        protected virtual Vector2 PreferredPivot { get; } = Vector2.one * 0.5f;
        /// <summary>
        /// Guards InitBase against running twice and keeps SetBackgroundShape and SetThemeInherited
        /// from running before init.
        /// </summary>
        protected bool _isInited;
        protected abstract UiWidget InitWidget();
        protected abstract void SetThemeInherited(IUiStyle style);

        private readonly Guid _dirtyId = Guid.NewGuid();
        
        protected virtual RectTransform[] GrabbableSurfaces { get; } = Array.Empty<RectTransform>();
        public UiWidgetController Controller { get; private set; }
        protected virtual bool HasSettings => false;
        /// <summary>
        /// Needs the object active and enabled and the fader's queued visibility; IsVisible reads
        /// the fader's current visibility instead.
        /// </summary>
        public bool IsOpen => isActiveAndEnabled && Fader.QueuedVisible;

        public bool IsVisible => Fader.IsVisible;
        public bool IsSticked { get; private set; }
        public bool IsLocked => Controller.IsLocked;
        public CornerAlignment StickAlignment { get; private set; }

        protected static MainCanvas MainCanvas => _mainCanvas ??= AppManagers.UiManager.Instance.Canvases.MainCanvas;
        /// <summary>
        /// Falls back to the transform's parent until SetParent stores _parent.
        /// </summary>
        private RectTransform Parent => _parent ?? RectTr.parent.RectTr();
        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();
        /// <summary>
        /// Adds a CanvasGroup on first access if none is present.
        /// </summary>
        protected CanvasGroup CanvasGroup => _canvasGroup ??= gameObject.EnsureComponent<CanvasGroup>();
        private FadeableElement Fader => _fader ??= gameObject.EnsureComponent<FadeableElement>();
        protected virtual RectTransform ClosingTarget => null;

        private bool _pauseDirtyKeepInBounds;
        private RectTransformDimensionChangeWatcher _subscribedParent;
        public static event Action OnWidgetPrefsChanged;
        private bool IsSliding => _slideSpeed > 0;

        /// <summary>
        /// Returns at once if already initialised, so repeated calls are harmless.
        /// </summary>
        public UiWidget InitBase()
        {
            if (_isInited) return this;
            // The controller is instantiated as a child of this widget, so it moves with it.
            Controller = Instantiate(AppManagers.UiManager.Instance.UiContainer.UiWidgetController, transform);
            Controller.HasSettings = HasSettings;
            Controller.RefreshSettingsButton();
            
            // Hovering shows the controller and grab surfaces, and leaving hides them.
            Init(onHoverEnter: () => SetHoveredIndication(true), 0, onHoverExit: () => SetHoveredIndication(false));
            InitDrag();
            SetHoveredIndication(false);
            
            Controller.OnLockedChange += OnLockedChanged;
            VisualAlignment.OnChanged += SetBackgroundShape;
            SetBackgroundShape(CornerAlignment.None);
            // Any size change of this widget queues a clamp into the parent for the next frame.
            gameObject.EnsureComponent<RectTransformDimensionChangeWatcher>().OnDimensionsChanged = DirtyKeepInBounds;
            gameObject.EnsureComponent<Canvas>();
            gameObject.EnsureComponent<GraphicRaycaster>();
            gameObject.EnsureComponent<CanvasGroup>();
            // The widget's group ignores CanvasGroup settings of its ancestors, so their alpha and
            // interactability do not apply to it.
            CanvasGroup.ignoreParentGroups = true;

            // Screen and empty-space resizes also queue a clamp; OnDestroy removes these two
            // handlers.
            var canvas = AppManagers.UiManager.Instance.Canvases.MainCanvas;
            canvas.OnScreenResize += DirtyKeepInBounds;
            canvas.UiEmptySpace.OnResized += DirtyKeepInBounds;
            // Docking counts as a preference change, so listeners of OnWidgetPrefsChanged are
            // told.
            OnStick += _ => OnWidgetPrefsChanged?.Invoke();
            OnOpen += () =>
            {
                DirtyKeepInBounds();
                DirtyControllerPosition();
            };
            // Closing also deactivates the controller.
            OnClose += () => Controller.gameObject.SetActive(false);
            
            // A widget that starts inside a docking area docks at once.
            AutoStick();
            // Every widget adds itself to this static event, and it is removed through OnDestroying.
            // ResetControllers centres the controllers of every widget that still exists.
            Action resetControllerAction = () =>
            {
                Controller.RectTr.anchorMin = Vector2.one * 0.5f;
                Controller.RectTr.anchorMax = Vector2.one * 0.5f;
                Controller.RectTr.pivot = Vector2.one * 0.5f;
                Controller.RectTr.anchoredPosition = Vector2.zero;
            };
            OnResetControllers += resetControllerAction;
            OnDestroying += () => OnResetControllers -= resetControllerAction;
            DirtyControllerPosition();
            // Reparents to the current parent so that _parent is stored for the Parent getter.
            SetParent(Parent);

            Action<ITheme> setThemeAction = theme => SetTheme(theme.UiStyle);
            ApplicationSettings.OnSetTheme += setThemeAction;
            OnDestroying += () => ApplicationSettings.OnSetTheme -= setThemeAction;
            SetTheme(ApplicationSettings.Theme.UiStyle);
            
            // The flag is set before InitWidget, so subclasses see the widget as initialised. It
            // is also set after SetTheme, so SetThemeInherited is skipped during base init.
            _isInited = true;
            return InitWidget();
        }

        /// <summary>
        /// Grab surfaces take the theme's active colour at alpha 0.5 while hovered and 0 otherwise.
        /// </summary>
        private void SetTheme(IUiStyle style)
        {
            Controller.SetTheme(style);
            GrabbableSurfaces.ForEach(s => s.GetComponent<Image>().color = style.UiActivePrimary.Alpha(IsHovered ? 0.5f : 0));
            // SetThemeInherited only runs after init, because subclass state may not exist yet.
            if (_isInited) SetThemeInherited(style);
        }

        /// <summary>
        /// Clicking the drag button focuses the widget, and the close button closes it; dragging
        /// the drag button or any grab surface calls Grab and Drop.
        /// </summary>
        public void InitDrag()
        {
            Controller.DragButton.onClick.AddListener(Focus);
            Controller.CloseButton.onClick.AddListener(Close);
            
            var trigger = Controller.DragButton.EnsureComponent<EventTrigger>();
            trigger.SetDragEvents(Grab, Drop);
            GrabbableSurfaces.ForEach(g => g.gameObject.EnsureComponent<EventTrigger>().SetDragEvents(Grab, Drop));
        }

        /// <summary>
        /// Fades every grab surface's image to 0.5 or 0 alpha over 0.2 seconds.
        /// </summary>
        private void SetHoveredIndicators(bool isHovered) => GrabbableSurfaces.ForEach(s =>
            s.GetComponent<Image>().DOFade(isHovered ? 0.5f : 0, 0.2f));

        /// <summary>
        /// Dragging has priority; sliding only runs once the drag has ended and speed is above
        /// zero.
        /// </summary>
        public void Update()
        {
            if (_isDragged)
            {
                Drag();
                KeepInBounds();
                // The speed is the distance covered this frame, so a fast release leaves a large
                // speed for the slide that follows.
                _slideSpeed = Mathf.Min(_maxSlideSpeed, Vector2.Distance(_previousPosition, RectTr.position));
                _slideDirection = (RectTr.position.ToVector2xy() - _previousPosition).normalized;
                _previousPosition = RectTr.position.ToVector2xy();

                // Also drops when the left button is released, even if no drop event arrived.
                if (InputHandler.Input.MouseLeft.IsJustReleased) Drop();
            }
            else if (IsSliding)
            {
                // Speed falls per frame, not per second: 100 becomes 78, 56.44, 35.31 and 14.60,
                // and then clamps to 0 on the fifth frame.
                var decellerationConstant = 0.98f;
                _slideSpeed = Mathf.Max(0, (_slideSpeed * decellerationConstant) - _damping);
                // Only the movement is scaled by deltaTime, with an extra factor of 20.
                RectTr.Translate(_slideDirection * _slideSpeed * 20 * Time.deltaTime);
                KeepInBounds();
                // Tests for docking on every sliding frame; StickTo sets the speed to zero, which
                // ends the slide.
                AutoStick();
            }

            OnUpdate?.Invoke();
        }

        /// <summary>
        /// Keyed by the object's name and runs RefreshControllerPlacement on the next frame.
        /// </summary>
        private void DirtyControllerPosition() => InputHandler.Instance.CallNextFrameId("WidgetCtrRefresh_" + gameObject.name, RefreshControllerPlacement);
        /// <summary>
        /// For right-side alignments the controller is anchored at the widget's top-left with a
        /// top-right pivot, so it sits to the left; otherwise it sits to the right, top-aligned. It
        /// is then clamped inside Parent.
        /// </summary>
        private void RefreshControllerPlacement()
        {
            // Returns if the controller is missing or destroyed, since Unity objects convert to
            // false then.
            if (!Controller) return;
            Vector2 anchor = default;
            Vector2 pivot = default;
            switch (StickAlignment)
            {
                case CornerAlignment.None:
                case CornerAlignment.Top:
                case CornerAlignment.Left:
                case CornerAlignment.Bottom:
                case CornerAlignment.TopLeft:
                case CornerAlignment.BottomLeft:
                    anchor = Vector2.one;
                    pivot = Vector2.up;
                    break;
                case CornerAlignment.Right:
                case CornerAlignment.TopRight:
                case CornerAlignment.BottomRight:
                    anchor = Vector2.up;
                    pivot = Vector2.one;
                    break;
                default:
                    // Throws only for values outside the listed enum members.
                    throw new ArgumentOutOfRangeException();
            }
            Controller.RectTr.anchorMin = anchor;
            Controller.RectTr.anchorMax = anchor;
            Controller.RectTr.pivot = pivot;
            Controller.RectTr.anchoredPosition = Vector2.zero;
            Controller.RectTr.KeepInBounds(Parent, false);
        }

        /// <summary>
        /// The non-short-circuit &amp; evaluates both sides; grab surfaces show only while hovered
        /// and unlocked.
        /// </summary>
        private void SetHoveredIndication(bool isHovered)
        {
            Controller.SetVisible(isHovered);
            GrabbableSurfaces.ForEach(g => g.gameObject.SetActive(!IsLocked & isHovered));
        }

        protected override void OnGrab(PointerEventData eventData)
        {
            // Locked widgets ignore grabs from this path.
            if (IsLocked) return;
            Grab();
        }

        protected override void OnDrop(PointerEventData eventData) => Drop();

        /// <summary>
        /// Stores the offset from the mouse to the bottom-left corner so the widget doesn't jump,
        /// brings it to the front, stops any slide and clears the docked visual.
        /// </summary>
        private void Grab()
        {
            var bounds = RectTr.GetRectBounds();
            _dragOffset = bounds.LeftBottom - UnityEngine.Input.mousePosition.ToVector2xy();
            transform.SetAsLastSibling();
            _isDragged = true;
            _slideSpeed = 0;
            _slideDirection = Vector3.zero;
            VisualAlignment.Value = CornerAlignment.None;
            OnStick?.Invoke(CornerAlignment.None);
        }

        /// <summary>
        /// Docks if released inside a docking area, then reports a preference change.
        /// </summary>
        private void Drop()
        {
            _isDragged = false;
            AutoStick();
            OnWidgetPrefsChanged?.Invoke();
        }
        
        /// <summary>
        /// Keeps the grabbed point under the cursor. Example: bottom-left (100,100), position
        /// (150,150), mouse (120,110) gives _dragOffset (-20,-10); with the mouse at (220,210) the
        /// position becomes -20+50+220 = 250 on x, leaving bottom-left at (200,200).
        /// </summary>
        public void Drag()
        {
            // A lerp factor of 15 × deltaTime eases the snap nudge in over several frames.
            var delta = 15 * Time.deltaTime;
            _snapDragOffset = Vector3.Lerp(_snapDragOffset, _validStickAlignment.Vector() * 10, delta);
            var rectPos = RectTr.position.ToVector2xy();
            var rectBounds = RectTr.GetRectBounds();
            var offset = rectPos - rectBounds.LeftBottom;
            RectTr.position = _dragOffset + offset + UnityEngine.Input.mousePosition.ToVector2xy() + _snapDragOffset;
            // During a drag this only updates the highlight and clamps; it never docks.
            StickyBehaviour(autoStick: false);
        }

        /// <summary>
        /// Any lock change is also reported as a preference change.
        /// </summary>
        private void OnLockedChanged(bool isLocked)
        {
            GrabbableSurfaces.ForEach(g => g.gameObject.SetActive(isLocked));
            OnWidgetPrefsChanged?.Invoke();
        }

        /// <summary>
        /// Docks if any docking area is hit; otherwise it undocks.
        /// </summary>
        public void AutoStick() => StickyBehaviour(false, true);

        /// <summary>
        /// Samples the midpoints of the top, bottom, left and right edges in canvas-scaled
        /// coordinates and asks Parent which docking area each lies in.
        /// </summary>
        private void StickyBehaviour(bool showVisuals = true, bool autoStick = false)
        {
            var bound = RectTr.GetRectBoundsCanvasScaled();
            var center_t = new Vector2(bound.Center.x, bound.Top);
            var center_b = new Vector2(bound.Center.x, bound.Bottom);
            var left = new Vector2(bound.Left, bound.Center.y);
            var right = new Vector2(bound.Right, bound.Center.y);

            Alignment aA = Parent.GetDockingHoverAreaCanvasScaled(center_t);
            Alignment aB = Parent.GetDockingHoverAreaCanvasScaled(center_b);
            Alignment aL = Parent.GetDockingHoverAreaCanvasScaled(left);
            Alignment aR = Parent.GetDockingHoverAreaCanvasScaled(right);

            // Collects the distinct non-None areas, at most four; _validStickAlignment ends up as
            // the corner alignment of the last non-None sample.
            var validStickAlignment = new List<Alignment>();
            _validStickAlignment = CornerAlignment.None;
            var array = new[] {aA, aB, aL, aR};
            foreach (var alignment in array)
            {
                if (alignment == Alignment.None) continue;
                _validStickAlignment = alignment.GetCornerAlignment();
                var distinct = true;
                // A linear scan is enough for a list of at most four entries.
                foreach (var validAlignment in validStickAlignment)
                {
                    if (validAlignment != alignment) continue;
                    distinct = false;
                    break;
                }
                if (distinct) validStickAlignment.Add(alignment);
            }

            _stickyValid = _validStickAlignment != CornerAlignment.None;

            // No edge touches a docking area, so the widget undocks and the highlight is hidden.
            if (!_stickyValid)
            {
                UnStick();
                DockHighlight.SetHighlightActive(false);
                return;
            }

            // If IsValidCorner accepts the distinct list, its combined GetCornerAlignment replaces
            // the single-edge result.
            if (validStickAlignment.ToArray().IsValidCorner()) _validStickAlignment = validStickAlignment.ToArray().GetCornerAlignment();
            DockHighlight.SetParent(Parent);
            DockHighlight.SetWidgetHighlight(_validStickAlignment);
            // With autoStick the widget docks; otherwise it is only clamped and the highlight
            // shows the target.
            if (autoStick && _stickyValid) StickTo(_validStickAlignment);
            else KeepInBounds();
        }

        /// <summary>
        /// Does nothing before init or without a MatchAlignmentBg. Grab sets _isDragged before
        /// clearing VisualAlignment, so the sprite switches to ButtonFill during a drag.
        /// </summary>
        private void SetBackgroundShape(CornerAlignment alignment)
        {
            if (!_isInited) return;
            if (!MatchAlignmentBg) return;
            var UIElements = ApplicationSettings.Theme.UiStyle.UiElements;
            MatchAlignmentBg.sprite = (_isDragged) 
                ? UIElements.ButtonFill
                : UIElements.GetSpriteFromAlignment(alignment.Opposite());
        }
        
        /// <summary>
        /// Rebuilds the layout and clamps on the next frame; _dirtyId keeps the key unique to this
        /// instance.
        /// </summary>
        private void DirtyLayout() => InputHandler.Instance.CallNextFrameId($"BuildLayout_{_dirtyId}", () =>
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            KeepInBounds();
        });

        /// <summary>
        /// An inactive object docks at once; an active one defers StickTo through CallNextFrameId.
        /// </summary>
        public void StickToOnFrameEnd(CornerAlignment alignment, bool stopRecursive = false)
        {
            if (!gameObject.activeInHierarchy)
            {
                StickTo(alignment, stopRecursive);
                return;
            }
            InputHandler.Instance.CallNextFrameId($"StickTo_{_dirtyId}", () => StickTo(alignment, stopRecursive));
        }
        /// <summary>
        /// Positions assume screen coordinates: the current pivot is moved to the screen edge or
        /// corner, the widget is clamped, and then the pivot is set to the matching side.
        /// </summary>
        public void StickTo(CornerAlignment alignment, bool stopRecursive = false)
        {
            _slideSpeed = 0;
            _slideDirection = Vector3.zero;
            StickAlignment = alignment;
            VisualAlignment.Value = alignment;
            Vector2 newPivot = Vector2.one * 0.5f;
            switch (alignment)
            {
                // StickAlignment is already None here; UnStick runs instead, and OnStick is not
                // raised.
                case CornerAlignment.None:
                    UnStick();
                    return;
                case CornerAlignment.Top:
                    newPivot.y = 1;
                    RectTr.position = new Vector2(RectTr.position.x, Screen.height);
                    break;
                case CornerAlignment.Bottom:
                    newPivot.y = 0;
                    RectTr.position = new Vector2(RectTr.position.x, 0);
                    break;
                case CornerAlignment.Left:
                    newPivot.x = 0;
                    RectTr.position = new Vector2(0, RectTr.position.y);
                    break;
                case CornerAlignment.Right:
                    newPivot.x = 1;
                    RectTr.position = new Vector2(Screen.width, RectTr.position.y);
                    break;
                case CornerAlignment.TopLeft:
                    newPivot = Vector2.up;
                    RectTr.position = new Vector3(0, Screen.height);
                    break;
                case CornerAlignment.TopRight:
                    newPivot = Vector2.one;
                    RectTr.position = new Vector3(Screen.width, Screen.height);
                    break;
                case CornerAlignment.BottomLeft:
                    newPivot = Vector2.zero;
                    RectTr.position = Vector3.zero;
                    break;
                case CornerAlignment.BottomRight:
                    newPivot = Vector2.right;
                    RectTr.position = new Vector3(Screen.width, 0);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }

            IsSticked = true;
            _stickyValid = false;
            // With stopRecursive true, OnStick is not raised, and so the OnWidgetPrefsChanged it
            // triggers through InitBase's handler is skipped too.
            if (!stopRecursive) OnStick?.Invoke(alignment);
            KeepInBounds();
            RectTr.SetPivot(newPivot);
            // Turns the snapped position into anchors, so the widget stays docked when the parent
            // resizes.
            ResetAnchors();
            DirtyControllerPosition();
            DockHighlight.SetHighlightActive(false);
        }

        /// <summary>
        /// Restores PreferredPivot (centre by default); StickAlignment is left as is, so
        /// RefreshControllerPlacement keeps using the last docked side.
        /// </summary>
        private void UnStick()
        {
            IsSticked = false;
            RectTr.SetPivot(PreferredPivot);
            OnUnstick?.Invoke();
            DirtyControllerPosition();
        }
        
        /// <summary>
        /// Null prefs are ignored. Docking is not stored but derived again by AutoStick from the
        /// restored anchor position.
        /// </summary>
        public void SetProperties(IWidgetPrefs prefs)
        {
            if (prefs == null) return;
            SetOpen(prefs.Open);
            Controller.SetLocked(prefs.Locked, true);
            SetAnchorBasedPosition(prefs.Position);
            AutoStick();
        }

        public void Open() => SetOpen(true);
        public void Close() => SetOpen(false);

        /// <summary>
        /// With no ClosingTarget the fader's visibility is set directly; base widgets return null
        /// there.
        /// </summary>
        public void SetOpen(bool open)
        {
            if (!ClosingTarget) Fader.SetVisible(open);
            KeepInBounds();
            OnWidgetPrefsChanged?.Invoke();
            OnOpenUpdated?.Invoke(open);
            if (open)
            {
                Focus();
                Fader.Show();
                OnOpen?.Invoke();
            }
            else
            {
                // With a ClosingTarget, an active widget hides at once and shows the indicator
                // from itself toward the "Widgets" menu button.
                if (ClosingTarget && gameObject.activeInHierarchy)
                {
                    Fader.HideImmediate();
                    MainCanvas.WhereDidItGo.SetIndicatorDefaultShape(RectTr, MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets"));
                }
                OnClose?.Invoke();
            }
        }

        public void Focus() => RectTr.SetAsLastSibling();
        public void OnPointerDown(PointerEventData eventData) => Focus();

        /// <summary>
        /// Skipped while inactive or paused. KeepInBounds and SetAnchorBasedPosition pause it until
        /// the next frame, so changes they make that fire the dimension watcher don't queue another
        /// clamp.
        /// </summary>
        public void DirtyKeepInBounds()
        {
            if (!isActiveAndEnabled) return;
            if (_pauseDirtyKeepInBounds) return;
            InputHandler.Instance.CallNextFrameId($"Widget_{name}_KeepInBounds", KeepInBounds);
        }

        /// <summary>
        /// Clamps into Parent, turns the position into anchors and places the controller, all at
        /// once.
        /// </summary>
        private void KeepInBounds()
        {
            _pauseDirtyKeepInBounds = true;
            RectTr.KeepInBounds(Parent, true);
            ResetAnchors();
            RefreshControllerPlacement();
            InputHandler.Instance.CallNextFrameId($"Widget_{name}reset_pauseDirtyKeepInBounds", () => _pauseDirtyKeepInBounds = false);
        }

        /// <summary>
        /// Does the same work as KeepInBounds but leaves the pause flag alone.
        /// </summary>
        private void KeepInBoundsAndResetAnchors()
        {
            RectTr.KeepInBounds(Parent, true);
            ResetAnchors();
            RefreshControllerPlacement();
        }
        /// <summary>
        /// Expresses the current position as an anchor with zero offset, so it scales with the
        /// parent.
        /// </summary>
        private void ResetAnchors() => SetAnchorBasedPosition(GetAnchorsFromPosition());

        /// <summary>
        /// Default prefs: closed, unlocked, at the current anchor position.
        /// </summary>
        public virtual WidgetPrefs GetDefaultPrefs() => new WidgetPrefs(false, false, GetAnchorsFromPosition());
        public WidgetPrefs GetCurrentPrefs() => new WidgetPrefs(IsOpen, Controller.IsLocked, GetAnchorsFromPosition());

        /// <summary>
        /// Out-of-range anchors are clamped, e.g. (1.2, -0.1) becomes (1, 0); a zero anchored
        /// position puts the pivot on the anchor.
        /// </summary>
        public void SetAnchorBasedPosition(Vector2 anchor)
        {
            _pauseDirtyKeepInBounds = true;
            anchor = new Vector2(Mathf.Clamp(anchor.x, 0, 1), Mathf.Clamp(anchor.y, 0, 1));
            RectTr.anchorMin = anchor;
            RectTr.anchorMax = anchor;
            RectTr.anchoredPosition = Vector2.zero;
            InputHandler.Instance.CallNextFrameId($"Widget_{name}reset_pauseDirtyKeepInBounds", () => _pauseDirtyKeepInBounds = false);
        }

        /// <summary>
        /// Uses anchorMin only, so it assumes both anchors coincide as SetAnchorBasedPosition sets
        /// them. Example: parent 1920×1080, anchor 0.5, anchoredPosition (192,-108) gives (0.6,
        /// 0.4).
        /// </summary>
        protected Vector2 GetAnchorsFromPosition()
        {
            var rectSize = Parent.rect.size;
            var anchorMin = RectTr.anchorMin;
            var anchoredPosition = RectTr.anchoredPosition;
            var localPos = RectTr.GetLocalPosition(RectTr.position);
            float anchorX = 0;
            float anchorY = 0;
            anchorX = anchorMin.x + (anchoredPosition.x / rectSize.x);
            anchorY = anchorMin.y + (anchoredPosition.y / rectSize.y);
            return new Vector2(anchorX, anchorY);
        }

        /// <summary>
        /// None rounds all four corners with radius. Each edge alignment passes 1 for two arguments
        /// and radius for two, and each corner alignment passes radius for just one argument.
        /// </summary>
        public static BoxRadius GetBoxRadius(CornerAlignment alignment, float radius = 8f)
        {
            float r = 1;
            return alignment switch
            {
                CornerAlignment.None => new BoxRadius(radius),
                CornerAlignment.Top => new BoxRadius(r, r, radius, radius),
                CornerAlignment.Left => new BoxRadius(r, radius, r, radius),
                CornerAlignment.Right => new BoxRadius(radius, r, radius, r),
                CornerAlignment.Bottom => new BoxRadius(radius, radius, r, r),
                CornerAlignment.TopLeft => new BoxRadius(r, r, r, radius),
                CornerAlignment.TopRight => new BoxRadius(r, r, radius, r),
                CornerAlignment.BottomLeft => new BoxRadius(r, radius, r, r),
                CornerAlignment.BottomRight => new BoxRadius(radius, r, r, r),
                _ => throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null)
            };
        }

        /// <summary>
        /// Tweens over 0.2 seconds, or 0 without tween; on each tween update the layout is rebuilt
        /// and the widget is clamped.
        /// </summary>
        public void Resize(Vector2 newSize, bool tween = true) => Resize(newSize, RectTr.pivot, tween);
        public void Resize(Vector2 newSize, Vector2 pivot, bool tween = true) =>
            RectTr.DOSizeDelta(newSize, tween ? 0.2f : 0f).OnUpdate(() =>
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
                KeepInBounds();
            });

        /// <summary>
        /// Centres the controller of every widget whose handler is still registered.
        /// </summary>
        public static void ResetControllers() => OnResetControllers?.Invoke();

        /// <summary>
        /// Reparents and caches the parent for the Parent getter.
        /// </summary>
        public void SetParent(RectTransform parent)
        {
            RectTr.SetParent(parent);
            _parent = parent;
        }

        [UsedImplicitly]
        private void OnEnable() => DirtyKeepInBounds();

        [UsedImplicitly]
        private void OnDestroy()
        {
            OnDestroying?.Invoke();
            var canvas = AppManagers.UiManager.Instance?.Canvases.MainCanvas;
            if (canvas)
            {
                canvas.OnScreenResize -= DirtyKeepInBounds;
                canvas.UiEmptySpace.OnResized -= DirtyKeepInBounds;
            }
        }
    }
}
