/*
 * An abstract base for floating, dockable UI panels: it builds a header, a content area, four edge
 * hover strips and a corner resize handle, then each frame either drags the panel under the cursor
 * or checks which edges the cursor is on and resizes from them. Dragging, resizing and focus are
 * tracked in static fields shared by all panels, so one panel at a time holds each role.
 * InitUiPanel must run before most members are used, because the header, border and corner handle
 * it creates are read by the theme and visual methods. Opening and closing go through SetOpen,
 * SetForcedOpen and SetOpenProperties, while FadeClose animates first and then calls Close.
 * Minimizing tweens the panel down to its header height and hides the content block.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Pres.Input;
using Dorvorio.Startup;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// The Image is what BackgroundImage returns; it serves as the panel fill and, with raycast
    /// padding, as the hit area for clicks near the edges.
    /// </summary>
    [RequireComponent(typeof(Image), typeof(CanvasRenderer))]
    public abstract class UiPanel : UiBlock, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IEndDragHandler
    {
        /// <summary>
        /// If this is still blank when InitUiPanel runs, it is filled from InitialPanelName; a name
        /// set earlier is kept. Later changes update the header text and the GameObject name
        /// through SetPanelName.
        /// </summary>
        public readonly Watchable<string> PanelName = new Watchable<string>("");
        public virtual bool DestroyOnClose { get; } = true;
        /// <summary>
        /// Half-thickness of the resize edges: each edge strip is 2 * 4 = 8 units thick, and the
        /// same value pads the background's raycast area and the margin in the hover test.
        /// </summary>
        private readonly float ResizeEdgeOffset = 4f;
        /// <summary>
        /// True while at least one edge area has MouseIntersecting set; OnPointerDown requires it
        /// before starting a resize.
        /// </summary>
        private readonly BoolWatchable _resizingValid = new BoolWatchable();
        protected override Vector2 PreferredSize { get; } = new Vector2(150, 290f);

        public bool GrabAllowed = true;
        public bool ResizeAllowed = true;
        public bool DockAllowed = true;
        public bool IsOpen { get; private set; } = true;

        protected bool IsInitialized;

        private Image _panelBorder;

        private float _fadeCloseTime = 0.2f;
        private float _fadeCloseSize = 0.8f;

        /// <summary>
        /// Shared by all panels, so only one panel can resize at a time; set on pointer down when a
        /// resize is valid and cleared on pointer up.
        /// </summary>
        internal static UiPanel ResizingPanel;

        protected abstract string InitialPanelName { get; }

        /// <summary>
        /// When non-null, reopening the panel applies this dock setting instead of auto-placing it.
        /// </summary>
        public virtual IndividualLayoutSetting SavedIndividualOpenSetting { get; } = null;
        protected virtual void SaveMainPanelOpenSetting() { }

        protected virtual bool AllShaderChannels { get; }

        public virtual IMenuRow[] Options { get; protected set; }

        /// <summary>
        /// When non-null, FadeClose hides the panel at once and shows an indicator toward this
        /// target instead of shrinking and fading.
        /// </summary>
        protected virtual RectTransform ClosingTarget => null;

        private Image BackgroundImage => GetComponent<Image>();
        public UiPanelHeader Header { get; private set; }
        public RectTransform ContentBlock { get; private set; }

        public bool IsEditing => IsDragged || IsResizing;

        internal static bool AnyResizing => ResizingPanel != null;

        public bool IsResizing => ResizingPanel == this;
        public bool IsDragged => DraggedPanel == this;
        
        public bool ForceDockedVisuals { get; set; }

        private bool _resizeButtonHovered = false;
        /// <summary>
        /// Created in InitUiPanel and null before that, which is why IsHoveredExtras reads it with
        /// a null check.
        /// </summary>
        private Dictionary<Alignment, HoverArea> _resizeAreas;

        /// <summary>
        /// IsHovered is set by the strip's EventTrigger on enter and exit; MouseIntersecting is
        /// computed in ValidateResize and drives both the resize and the cursor shape.
        /// </summary>
        private class HoverArea
        {
            public readonly RectTransform RectTr;
            public bool MouseIntersecting { get; set; }
            public bool IsHovered { get; set; }

            public HoverArea(RectTransform rectTr)
            {
                RectTr = rectTr;
            }
        }

        /// <summary>
        /// The panel counts as hovered while the cursor is on the corner handle or on any edge
        /// strip, including the part of a strip that lies outside the panel's rect.
        /// </summary>
        protected override bool IsHoveredExtras
        {
            get
            {
                return _resizeButtonHovered
                    || _resizeAreas?.Values.HasAny(a => a.IsHovered) == true
                    ;
            }
        }

        /// <summary>
        /// A minimized panel cannot be resized. Because SetFocused returns early when ResizeAllowed
        /// is false, a minimized panel also cannot take focus through it.
        /// </summary>
        private void RefreshResizeAllowed()
        {
            ResizeAllowed = !_isMinimized;
        }

        public bool IsFocused => _focusedPanel == this;

        public static Vector2 Padding => new Vector2(8, 8);

        public virtual UiPanel InitPanel() => this;
        /// <summary>
        /// Repeated calls do nothing once IsInitialized is set at the end. The header and border
        /// are created before SetTheme and SetFreeMovingVisuals run, because both read them.
        /// </summary>
        public void InitUiPanel(RectTransform content)
        {
            if (IsInitialized) return;

            _instances.Add(this);

            InitUiBlock();
            SetFreeMovingParent();

            // Dock and undock switch between the docked and free visual styles.
            OnDock += OnDocked;
            OnUndock += OnUndocked;
            
            InitializeComponents(content);
            if (PanelName.Value.IsNullOrWhitespace())
            {
                PanelName.Value = InitialPanelName;
            }

            Header.ClosePanelButton.onClick.AddListener(FadeClose);

            Header.MinimizeToggle.onValueChanged.AddListener(SetPanelMinimized);
            // Gives the restore size a value even if the panel is un-minimized before it was ever
            // minimized.
            _preMinimizedSize = MinimumSize;

            // The container is stretched over the panel so the edge strips and the corner handle
            // follow its rect.
            var resizeContainer = UiSetupProvider.NewRectTransformObject("ResizeAreas", RectTr);
            resizeContainer.Stretch();
            
            var topArea = UiSetupProvider.NewRectTransformObject("Top", resizeContainer);
            var bottomArea = UiSetupProvider.NewRectTransformObject("Bottom", resizeContainer);
            var leftArea = UiSetupProvider.NewRectTransformObject("Left", resizeContainer);
            var rightArea = UiSetupProvider.NewRectTransformObject("Right", resizeContainer);
            _resizeAreas = new Dictionary<Alignment, HoverArea>
            {
                { Alignment.Top, new HoverArea(topArea) },
                { Alignment.Bottom, new HoverArea(bottomArea) },
                { Alignment.Left, new HoverArea(leftArea) },
                { Alignment.Right, new HoverArea(rightArea) },
            };

            // A 4-unit raycast padding enlarges the handle's hit area. Its pointer events are
            // forwarded to OnPointerDown and OnPointerUp with null event data, which neither
            // method reads.
            _cornerResizeTrigger = UiSetupProvider.NewRectTransformObject("ResizeTrigger", resizeContainer).gameObject.AddComponent<Image>();
            _cornerResizeTrigger.raycastPadding = Vector4.one * 4;
            _cornerResizeTrigger.gameObject.AddComponent<EventTrigger>()
                .SetHoverEvents(hovered =>
                {
                    _resizeButtonHovered = hovered;
                    ValidateResize();
                }, 0f)
                .SetPointerEvents(() => OnPointerDown(null), () => OnPointerUp(null))
            ;

            // Hides the handle when the panel is docked, minimized or closed.
            RefreshResizeButtonActive();
            // Runs after the edge loop, so SetAsLastSibling puts the handle above the strips. It
            // is anchored at the bottom-right corner, sized 30x30 and shifted 10 units inward on
            // each axis.
            void SetAreaTrigger()
            {
                var rectTr = _cornerResizeTrigger.GetComponent<RectTransform>();
                rectTr.SetAsLastSibling();
                rectTr.SetAnchors(Vector2.right);
                rectTr.ResetOffset();
                rectTr.sizeDelta = Vector2.one * 30;
                rectTr.anchoredPosition = new Vector3(-10, 10);
            }

            foreach (var alignment in new[] { Alignment.Top, Alignment.Bottom, Alignment.Left, Alignment.Right })
            {
                var hoverArea = _resizeAreas[alignment];
                // A transparent Image makes the strip a raycast target without drawing anything.
                hoverArea.RectTr.gameObject.AddComponent<Image>().color = Color.clear;
                hoverArea.RectTr.ApplyAnchoredAlignment(alignment);
                var trigger = hoverArea.RectTr.gameObject.AddComponent<EventTrigger>();
                // Entering or leaving a strip updates its flag, re-runs the resize check and
                // forwards the hover to the panel's pointer-enter and pointer-exit logic.
                trigger.SetHoverEvents(() =>
                {
                    hoverArea.IsHovered = true;
                    ValidateResize();
                    TryPointerEnter();
                }, () =>
                {
                    hoverArea.IsHovered = false;
                    ValidateResize();
                    TryPointerExit();
                });
                trigger.SetPointerEvents(() => OnPointerDown(null), () => OnPointerUp(null));
                
            }
            SetAreaTrigger();
            
            // Each strip is 8 units thick and centred on the midpoint of its edge. For a 150x290
            // panel, the top strip sits at rect.position + (75, 290) and the right strip at
            // rect.position + (150, 145).
            topArea.sizeDelta = Vector2.up * ResizeEdgeOffset *2f;
            topArea.localPosition = RectTr.rect.position + new Vector2(Width / 2, Height);
            bottomArea.sizeDelta = Vector2.up * ResizeEdgeOffset *2f;
            bottomArea.localPosition = RectTr.rect.position + new Vector2(Width / 2, 0);
            leftArea.sizeDelta = Vector2.right * ResizeEdgeOffset *2f;
            leftArea.localPosition = RectTr.rect.position + new Vector2(0, Height / 2);
            rightArea.sizeDelta = Vector2.right * ResizeEdgeOffset *2f;
            rightArea.localPosition = RectTr.rect.position + new Vector2(Width, Height / 2);


            // Re-checks the resize edges whenever the panel's hover state changes; the handler is
            // removed on destroy.
            IsHovered.OnValueChanged += ValidateResize;
            OnDestroying += () => IsHovered.OnValueChanged -= ValidateResize;
            
            
            
            BackgroundImage.type = Image.Type.Sliced;
            // The border is a separate sliced image stretched over the panel. It is not a raycast
            // target, so it never takes clicks meant for the panel.
            _panelBorder = UiSetupProvider.NewImageObject("Border", RectTr, default);
            _panelBorder.type = Image.Type.Sliced;
            _panelBorder.raycastTarget = false;
            _panelBorder.gameObject.AddComponent<RectMask2D>();
            _panelBorder.rectTransform.Stretch();


            // While a layout is being built, placement and visuals are skipped. Otherwise undocked
            // panels are clamped, focused, given free visuals and auto-placed, and docked panels
            // get docked visuals.
            if (!AppManagers.UiManager.LayoutBuildingInProgress)
            {
                if (!IsDocked)
                {
                    KeepPanelInsideWindow();
                    SetFocused();
                    OnUndocked();
                    SetAutoPositionAndSize();
                }

                if (IsDocked)
                {
                    OnDocked();
                }

                SetFreeMovingVisuals(true);
            }



            PanelName.OnChanged += SetPanelName;

            // Screen resizes and taskbar height changes re-clamp the panel, and every undock
            // re-runs auto placement.
            MainCanvas.OnScreenResize += KeepPanelInsideWindow;
            MainCanvas.MainTaskbar.TotalTaskbarHeight.OnValueChanged += KeepPanelInsideWindow;
            OnUndock += SetAutoPositionAndSize;
            OnDestroying += OnDestroyCleanup;
            // The theme handler is kept in a variable so the same delegate can be unsubscribed on
            // destroy; the current theme is then applied at once.
            var setThemeAction = new Action<ITheme>((theme) => SetTheme(theme.UiStyle));
            ApplicationSettings.OnSetTheme += setThemeAction;
            OnDestroying += () => ApplicationSettings.OnSetTheme -= setThemeAction;
            SetTheme(ApplicationSettings.Theme.UiStyle);
            
            IsInitialized = true;
        }

        private void InitializeComponents(RectTransform content)
        {
            // Ensures the panel has its own raycaster and a mask.
            gameObject.EnsureComponent<GraphicRaycaster>();
            gameObject.EnsureComponent<RectMask2D>();

            // Padding the background's raycast area by 4 units lets presses just outside the edges
            // still reach the panel, where they can start an edge resize.
            BackgroundImage.raycastPadding = Vector4.one * ResizeEdgeOffset;
            
            _shadow = gameObject.EnsureComponent<SoftShadow>();

            // Enables the extra UV channels TexCoord1 to TexCoord3 on the panel's Canvas.
            if(AllShaderChannels)
            {
                var canvas = gameObject.GetComponent<Canvas>();
                canvas.additionalShaderChannels |= AdditionalCanvasShaderChannels.TexCoord1;
                canvas.additionalShaderChannels |= AdditionalCanvasShaderChannels.TexCoord2;
                canvas.additionalShaderChannels |= AdditionalCanvasShaderChannels.TexCoord3;
            }

            var hasOptions = Options.HasContent();
            // The header is instantiated from the UiManager's template and wired for focus, grab
            // and drop.
            Header = Instantiate(AppManagers.UiManager.Instance.UiContainer.UiPanelHeader, transform);
            Header.Init(InitialPanelName, hasOptions);
            Header.OnClicked += SetFocused;
            Header.OnGrabbed += Grab;
            Header.OnDropped += DropDraggedPanel;
            
            // The options popup is hooked up only when Options has content. It is deferred until
            // scene initialization finishes, and skipped if the panel is being destroyed by then.
            if (hasOptions)
            {
                SceneInitBase.CallOnInitialized(() =>
                {
                    if (IsDestroying) return;
                    var optionsPopup = AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<OptionsPopup>();
                    optionsPopup.AddTrigger(Header.OptionsButton.EnsureComponent<EventTrigger>(), () => optionsPopup.Init(Options, Alignment.Bottom));
                });
            }
            
            // Without a supplied content transform, an empty "Content" object is created. Either
            // way it is reparented with unit scale and laid out under a 25-unit header.
            if (!content)
                content = UiSetupProvider.NewRectTransformObject("Content", RectTr);
            ContentBlock = content;

            ContentBlock.SetParent(RectTr);
            ContentBlock.localScale = Vector3.one;
            UiSetupProvider.SetHeaderAndContentLayout(25, Header.RectTransform, ContentBlock);
        }

        private Image _icon;
        private Color _iconColorIdle;
        private Color _iconColorFocued;

        private SoftShadow _shadow;
        /// <summary>
        /// Caches the theme's colours and sprites, then re-applies the free or docked visuals. The
        /// sprite and header-colour fields are static, so the last theme applied is shared by every
        /// panel. A panel inside a ComparePanel gets docked visuals. OnSetTheme is raised last.
        /// </summary>
        private void SetTheme(IUiStyle style)
        {
            _cornerResizeTrigger.sprite = style.UiIcons.WindowResize;
            _cornerResizeTrigger.color = style.IconColor;
            
            BackgroundImage.color = style.UiMedium;
            _panelBorder.GetComponent<Image>().color = style.UiBorderColor;


            _iconColorFocued = style.UiActivePrimary;
            _iconColorIdle = style.IconColor;
            if (_icon) _icon.color = IsFocused ? _iconColorFocued : _iconColorIdle;

            _freePanelFill = style.UiElements.FreeWindowFill;
            _freePanelBorder = style.UiElements.FreeWindowOutline;
            _freePanelHeaderShape = style.UiElements.FreeWindowHeaderFill;
            _dockedPanelFill = style.UiElements.DockedWindowFill;
            _dockedPanelFill = style.UiElements.DockedWindowFill;
            _dockedPanelBorder = style.UiElements.DockedWindowOutline;
            _dockedPanelHeaderShape = style.UiElements.DockedWindowHeaderFill;

            _freeHeaderBgColor = style.UiDark;
            _dockedHeaderBgColor = style.UiMedium;

            Header.SetTheme(style);

            SetFreeMovingVisuals(!IsDocked && !GetComponentInParent<ComparePanel>());

            _shadow.effectColor = style.UiDropShadowColor;

            OnSetTheme?.Invoke(style);
        }

        public Action OnMoved;
        public Action OnFocus;
        public Action OnBlur;
        public Action OnClose;
        
        
        public Action OnOpen;
        

        private Image _cornerResizeTrigger;

        /// <summary>
        /// Converts the mouse drag to canvas units, then resizes for each edge the cursor was on.
        /// The size is the block's ScaleOnClick plus or minus the drag, so it is measured from the
        /// size saved on pointer down rather than added up frame by frame. Example: ScaleOnClick.x
        /// = 200 and drag.x = 30 give 230 for the Right edge and 170 for the Left.
        /// </summary>
        private void Resize()
        {
            var drag = -InputHandler.MouseDragDelta / MainCanvas.CanvasScale;

            void TrySetSize(Alignment alignment)
            {
                if (!_resizeAreas[alignment].MouseIntersecting) return;
                var resizeDirection = alignment.Opposite();
                // On a docked panel the neighbour across the edge supplies the block to resize;
                // when no neighbour exists, the panel resizes itself.
                var targetBlock = GetNextAlignBlock(alignment)?.GetAlignBlock(resizeDirection) ?? this;
                float GetSize()
                {
                    switch (alignment)
                    {
                        case Alignment.Top: return targetBlock.ScaleOnClick.y + drag.y;
                        case Alignment.Bottom: return targetBlock.ScaleOnClick.y - drag.y;
                        case Alignment.Left: return targetBlock.ScaleOnClick.x - drag.x;
                        case Alignment.Right: return targetBlock.ScaleOnClick.x + drag.x;
                        default: throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
                    }
                }

                var size = GetSize();
                targetBlock.SetLinearSize(resizeDirection, size);
            }

            foreach (var alignment in AlignmentUtils.AlignmentEdges)
            {
                TrySetSize(alignment);
            }

            // A docked panel resets its offset after resizing.
            if (IsDocked) ResetOffset();
        }

        /// <summary>
        /// Does nothing while any panel is resizing, so the chosen edges stay fixed for the whole
        /// gesture. A dragged panel, or a panel whose resizing is disallowed, cancels instead.
        /// </summary>
        public void ValidateResize()
        {
            if (AnyResizing) return;
            if(DraggedPanel.Value != null || !ResizeAllowed) 
            {
                CancelResize();
                return;
            }

            foreach (var alignment in AlignmentUtils.AlignmentEdges)
            {
                // A docked panel updates only the edges that have a neighbouring block; its other
                // edges keep their previous flag.
                if (!IsDocked || GetNextAlignBlock(alignment))
                    _resizeAreas[alignment].MouseIntersecting = IsHovered(alignment);
            }

            // In order: the panel's extras must be hovered, and the mouse must lie within the rect
            // plus a 4-unit margin. The corner handle then counts as both the Bottom and Right
            // edges. Otherwise the edge's own strip is tested.
            bool IsHovered(Alignment alignment)
            {
                if (!IsHoveredExtras) return false;
                if (!RectTr.IntersectsWithMargin(UnityEngine.Input.mousePosition, ResizeEdgeOffset)) return false;
                if (_resizeButtonHovered && alignment is Alignment.Bottom or Alignment.Right) return true;
                return _resizeAreas[alignment].RectTr.Intersects(UnityEngine.Input.mousePosition);
            }

            _resizingValid.Value = _resizeAreas.Values.HasAny(b => b.MouseIntersecting);
            RefreshIsHovered();
            UpdateCursor();
        }

        private void CancelResize()
        {
            _resizingValid.Value = false;
            InputHandler.SetIdleCursor();
        }

        /// <summary>
        /// Corner pairs are tested before single edges, so Bottom and Right together give
        /// BottomRight rather than Bottom.
        /// </summary>
        private void UpdateCursor()
        {
            CornerAlignment GetState()
            {
                if (Intersects(Alignment.Top) && Intersects(Alignment.Left)) return CornerAlignment.TopLeft;
                if (Intersects(Alignment.Bottom) && Intersects(Alignment.Right)) return CornerAlignment.BottomRight;
                if (Intersects(Alignment.Top) && Intersects(Alignment.Right)) return CornerAlignment.TopRight;
                if (Intersects(Alignment.Bottom) && Intersects(Alignment.Left)) return CornerAlignment.BottomLeft;
                if (Intersects(Alignment.Top)) return CornerAlignment.Top;
                if (Intersects(Alignment.Bottom)) return CornerAlignment.Bottom;
                if (Intersects(Alignment.Left)) return CornerAlignment.Left;
                if (Intersects(Alignment.Right)) return CornerAlignment.Right;
                return CornerAlignment.None;
            }

            bool Intersects(Alignment alignment) => _resizeAreas[alignment].MouseIntersecting;

            InputHandler.SetScaleCursor(GetState());
        }

        private bool _pointerIsDown;


        public void LateUpdate()
        {
            // workaround for when the cursor is released outside the app
            if (_pointerIsDown && InputHandler.Input.MouseLeft.IsJustReleased)
            {
                OnPointerUp(null);
            }

            // After the release check, the subclass hook runs and then OnLateUpdate.
            LateUpdateInherited();
            OnLateUpdate?.Invoke();
        }

        public void Update()
        {
            UpdateInherited();
            OnUpdate?.Invoke();
            // Dragging and edge checking exclude each other; resizing runs on its own afterward,
            // and edge checks stop during a resize.
            if (!IsDocked && IsDragged && !IsResizing)
            {
                Drag();
            }
            else if (IsHovered && !IsResizing)
            {
                ValidateResize();
            }
            
            if (IsResizing)
            {
                Resize();
            }
        }

        public Action OnUpdate;
        public Action OnLateUpdate;
        public Action<IUiStyle> OnSetTheme;

        

        protected virtual void UpdateInherited() { }
        
        protected virtual void LateUpdateInherited() { }


        
        /// <summary>
        /// After an undock grab, the pivot is centred and the offset -Height*scale/2 + 10 puts the
        /// panel's top edge 10 screen pixels above the cursor. Otherwise the offset recorded at
        /// grab time is kept. The panel is then clamped, OnMoved is raised, and the block under the
        /// cursor supplies the dock highlight.
        /// </summary>
        public void Drag()
        {
            RectTr.position = UnityEngine.Input.mousePosition + (_undockedDrag
                ? new Vector3(0, -Height * MainCanvas.CanvasScale/2f + 10) : _dragHeaderOffset);
            KeepPanelInsideWindow();
            OnMoved?.Invoke();

            if (UiBlock.HoveredUiBlock)
            {
                DockHighlight.SetHighlight(HoveredUiBlock.OnDragHover(this));
            }
        }

        /// <summary>
        /// Starts a drag with undock positioning, so the panel snaps under the cursor as in Drag's
        /// undocked case.
        /// </summary>
        public void ForceSetAsDragged()
        {
            _undockedDrag = true;
            SetDraggedPanel(this);
            RectTr.SetPivot(Vector2.one * 0.5f);
        }

        public void OnPointerClick(PointerEventData eventData) => SetFocused();
        
        private Vector2 _preMinimizedSize;
        
        /// <summary>
        /// Focuses at once, then defers the resize start to the next pointer down reported by
        /// InputHandler. That callback marks the pointer down, saves the size used by Resize, and
        /// claims ResizingPanel when a resize is valid. Docked panels switch to a bottom-left
        /// pivot.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            SetFocused();
            InputHandler.Instance.SubscribeNextPointerDown(() =>
            {
                _pointerIsDown = true;
                SaveSizeOnClick();
                SetFocused();
                if (ResizeAllowed && _resizingValid)
                {
                    ResizingPanel = this;
                    if (IsDocked) RectTr.SetPivot(Vector2.zero);
                }
            });
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Ignored while the left button is still held.
            if (InputHandler.Input.MouseLeft.IsPressed) return;
            _pointerIsDown = false;
            ResizingPanel = null;
            CancelResize();
            _undockedDrag = false;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            UpdateCursor();
            LayoutChanged();
        }

        /// <summary>
        /// Called only from SetDraggedPanel when this panel stops being the dragged one. It
        /// restores raycasts and lets the hovered block handle the drop.
        /// </summary>
        internal void OnDropped()
        {
            SetRaycastTarget(true);
            HoveredUiBlock?.OnPanelDropped(this);
            LayoutChanged();
        }

        /// <summary>
        /// Records the screen offset between the centred pivot and the cursor for Drag. A docked
        /// panel that allows docking is undocked and brought to the front. Raycasts are turned off
        /// so the blocks beneath the cursor receive hover for docking.
        /// </summary>
        internal void OnGrabbed()
        {
            RectTr.SetPivot(Vector2.one * 0.5f);
            _dragHeaderOffset = RectTr.position - UnityEngine.Input.mousePosition;
            if (DockAllowed && IsDocked)
            {
                UnDock();
                _undockedDrag = true;
                transform.SetAsLastSibling();
            }

            SetRaycastTarget(false);
            SetFocused();
        }

        private Vector3 _dragHeaderOffset;
        private bool _undockedDrag;
        public void Grab()
        {
            if(GrabAllowed)
                SetDraggedPanel(this);
        }
        
        private DG.Tweening.Tweener _animationTweener;

        public static Watchable<UiPanel> DraggedPanel { get; } = new Watchable<UiPanel>(null);

        public static void DropDraggedPanel() => SetDraggedPanel(null);

        /// <summary>
        /// The previous panel is dropped before the new one is grabbed. Passing the panel that is
        /// already dragged drops it and grabs it again; passing null only drops.
        /// </summary>
        public static void SetDraggedPanel(UiPanel panel)
        {
            DraggedPanel.Value?.OnDropped();
            DraggedPanel.Value = panel;
            DraggedPanel.Value?.OnGrabbed();
        }


        /// <summary>
        /// Every initialized panel is added here and removed in OnDestroyCleanup.
        /// </summary>
        private static readonly List<UiPanel> _instances = new List<UiPanel>();

        public static IEnumerable<UiPanel> Instances => _instances;

        private void OnDestroyCleanup()
        {
            _instances.Remove(this);
            // The panel is always removed from the registry first; the rest runs only while the
            // UiManager instance still exists.
            if (!AppManagers.UiManager.Instance) return;
            _resizingValid.Value = false;
            OnMoved = null;
            if (AppManagers.UiManager.Instance && MainCanvas)
            {
                MainCanvas.OnScreenResize -= KeepPanelInsideWindow;
                MainCanvas.MainTaskbar.TotalTaskbarHeight.OnValueChanged -= KeepPanelInsideWindow;
            }
        }

        #region Focus

        private static UiPanel _focusedPanel;

        internal void OnSetFocused(bool focused)
        {
            // Sets the header icon colour to the focused or idle theme colour.
            if (Header.Icon)
                Header.Icon.color = focused ? _iconColorFocued : _iconColorIdle;
            

            if (focused)
            {
                OnFocus?.Invoke();
                // A focused free panel is moved to the front of its siblings.
                if (!IsDocked) transform.SetAsLastSibling();
            } else OnBlur?.Invoke();
        }

        /// <summary>
        /// Blurs the old panel, focuses the new one and signals a layout change. Passing null
        /// clears focus, and passing the current panel blurs and refocuses it.
        /// </summary>
        public static void SetFocusedPanel(UiPanel panel)
        {
            _focusedPanel?.OnSetFocused(false);
            _focusedPanel = panel;
            _focusedPanel?.OnSetFocused(true);
            LayoutChanged();
        }

        public void SetFocused()
        {
            // A panel that cannot be resized, for example a minimized one, does not take focus
            // here.
            if (!ResizeAllowed) return;
            SetFocusedPanel(this);
        }

        #endregion

        #region Control

        void OnDocked()
        {
            SetFreeMovingVisuals(false);
            LayoutChanged();
        }

        void OnUndocked()
        {
            SetFreeMovingVisuals(true);
        }

        public void RefreshFreeMovingVisuals() => SetFreeMovingVisuals(!ForceDockedVisuals && !IsDocked);

        /// <summary>
        /// Free panels get the free header, fill, border sprites, a shadow and a minimize toggle;
        /// docked panels get the docked sprites and no shadow. Setting isOn to false fires the
        /// toggle's listener when the value changes, which un-minimizes the panel. With
        /// resetInteractivity, ResizeAllowed is re-derived and DockAllowed is set to true.
        /// </summary>
        protected void SetFreeMovingVisuals(bool active, bool resetInteractivity = true)
        {
            Header.BackgroundImage.color = active ? _freeHeaderBgColor : _dockedHeaderBgColor;
            Header.BackgroundImage.sprite = active ? _freePanelHeaderShape : _dockedPanelHeaderShape;
            _shadow.enabled = active;
            RefreshResizeButtonActive();

            Header.MinimizeToggle.transform.parent.gameObject.SetActive(active);
            Header.MinimizeToggle.isOn = false;

            BackgroundImage.sprite = active ? _freePanelFill : _dockedPanelFill;
            _panelBorder.sprite = active ? _freePanelBorder : _dockedPanelBorder;

            if (resetInteractivity)
            {
                RefreshResizeAllowed();
                DockAllowed = true;
            }

            if(!active) SetPanelMinimized(false);
        }

        /// <summary>
        /// The limits treat anchoredPosition as an offset from the screen centre. Example: a
        /// 1920x1080 screen at scale 1 with a 150x290 panel gives x limits of ±(960 + 75 - 60) =
        /// ±975, leaving 60 units visible at a side. With a 40-unit taskbar, maxY = 540 - 145 - 20
        /// = 375. OnMoved is raised only if clamping moved the panel.
        /// </summary>
        public void KeepPanelInsideWindow()
        {
            if (IsDocked) return;
            var halfScreen = new Vector2(Screen.width, Screen.height) / 2 / MainCanvas.CanvasScale;
            var halfSelf = new Vector2(Width, Height) / 2;

            var outerMargin = 60f; //a little longer to drag a window without going too far away
            var taskBarMargin = MainCanvas.MainTaskbar.TotalTaskbarHeight.Value / 2f;
            float minX = -halfScreen.x - halfSelf.x + outerMargin;
            float maxX = halfScreen.x + halfSelf.x - outerMargin;
            float minY = -halfScreen.y - halfSelf.y + taskBarMargin + Header.Height;
            float maxY = halfScreen.y - halfSelf.y - taskBarMargin;
            var prevPosition = RectTr.anchoredPosition;
            RectTr.anchoredPosition = new Vector2(Mathf.Max(minX, Mathf.Min(RectTr.anchoredPosition.x, maxX)), Mathf.Max(minY, Mathf.Min(RectTr.anchoredPosition.y, maxY)));
            if(RectTr.anchoredPosition != prevPosition) OnMoved?.Invoke();
        }

        private bool _isMinimized;
        public void SetPanelMinimized(bool minimize)
        {
            // The size is animated only when the state actually changes on an undocked panel; any
            // other call applies the content visibility and pivot at once.
            var minimizingChanged = minimize != _isMinimized && !IsDocked;
            _isMinimized = minimize;

            var prePivot = RectTr.pivot;
            
            // A (1,1) pivot keeps the top-right corner in place while the size changes; the old
            // pivot is restored afterward.
            RectTr.SetPivot(Vector2.one);

            if (minimize)
            {
                // A panel 40 units tall or less is treated as already collapsed, so PreferredSize
                // becomes the restore size instead of its current size.
                _preMinimizedSize = Height > 40 ? RectTr.rect.size : PreferredSize;
            }

            RefreshResizeButtonActive();
            RefreshResizeAllowed();
            // Minimized size is the header's height and at most 200 units wide, e.g. MinimumSize.x
            // = 150 gives 150, and 320 gives 200.
            var targetSize = minimize
                ? new Vector2(Mathf.Min(MinimumSize.x, 200f), Header.RectTransform.rect.height)
                : _preMinimizedSize;

            Header.MinimizeToggleIcon.RotateArrowIcon(!minimize);

            if (minimizingChanged)
            {
                // Killing the running tween means its completion callback does not fire, so an
                // earlier minimize or restore cannot override this one.
                _animationTweener?.Kill();
                _animationTweener = RectTr.DOSizeDelta(targetSize, .2f)
                    .OnUpdate(KeepPanelInsideWindow)
                    .OnComplete(() =>
                    {
                        ContentBlock.gameObject.SetActive(!minimize);
                        RectTr.SetPivot(prePivot);
                    });
            }
            else
            {
                ContentBlock.gameObject.SetActive(!minimize);
                RectTr.SetPivot(prePivot);
            }
        }

        private void RefreshResizeButtonActive()
        {
            // The handle is visible only on an open, undocked, non-minimized panel. Its hover flag
            // is cleared when it is hidden, because a hidden handle gets no exit event.
            var active = !_isMinimized && IsOpen && !IsDocked;
            _cornerResizeTrigger.gameObject.SetActive(active);
            if(!active)
            {
                _resizeButtonHovered = false;
            }
        }

        public void FadeClose()
        {
            // Raycasts are blocked at once, so the panel takes no input while it closes.
            CanvasGroup.blocksRaycasts = false;
            if (ClosingTarget)
            {
                CanvasGroup.alpha = 0;
                MainCanvas.WhereDidItGo.SetIndicatorDefaultShape(RectTr, ClosingTarget);
                InputHandler.Instance.CallTimer(0.5f, Close);
                return;
            }

            // Shrinks to 0.8 scale and fades out over 0.2 seconds, then closes; SetForcedOpen
            // resets the scale afterward.
            RectTr.DOScale(Vector3.one * _fadeCloseSize, _fadeCloseTime).SetEase(Ease.InBack);
            CanvasGroup.DOFade(0, _fadeCloseTime).SetEase(Ease.InCirc).OnComplete(Close);
        }

        public void Open()
        {
            SetOpen(true);
        }

        public void Close()
        {
            SetOpen(false);
        }

        /// <summary>
        /// Does nothing when the panel is already in the requested state; SetForcedOpen applies the
        /// state regardless.
        /// </summary>
        public void SetOpen(bool open)
        {
            if (IsOpen == open) return;
            
            SetForcedOpen(open);
        }

        public void SetForcedOpen(bool open)
        {
            SetOpenProperties(open);
            RectTr.localScale = Vector3.one;
            if (!open)
            {
                // On close, the open setting is saved and the panel is undocked before listeners
                // and the UiManager are notified.
                SaveMainPanelOpenSetting();

                UnDock();
                OnClose?.Invoke();
                AppManagers.UiManager.Instance.OnCloseUiPanel(this);
                LayoutChanged();
            }
            else
            {
                // On open, a saved dock setting wins; otherwise the panel is placed free,
                // auto-positioned and focused.
                var individualOpenSetting = SavedIndividualOpenSetting;
                if (individualOpenSetting != null)
                {
                    TrySetIndividualDockSetting(individualOpenSetting);
                }
                else
                {
                    SetFreeMovingParent();
                    SetAutoPositionAndSize();
                    SetFocused();
                }

                OnOpen?.Invoke();
            }
        }

        /// <summary>
        /// Applies the open state to active state, raycast blocking, alpha and scale without any of
        /// the side effects in SetForcedOpen.
        /// </summary>
        public void SetOpenProperties(bool open)
        {
            IsOpen = open;
            gameObject.SetActive(open);
            CanvasGroup.blocksRaycasts = open;
            CanvasGroup.alpha = open ? 1 : 0;
            RectTr.localScale = Vector3.one;
        }

        #endregion

        private void SetPanelName(string newName)
        {
            Header.HeaderText.text = newName;
            name = newName;
        }

        /// <summary>
        /// A minimized panel saves its restore size, so reloading does not leave it header-only.
        /// </summary>
        protected override Vector2 GetSaveSize() => _isMinimized ? _preMinimizedSize : new Vector2(Width, Height);

        protected override void OnFreeMovingSettingsAssigned()
        {
            // A non-root panel restored shorter than AbsoluteMinSize.y starts minimized.
            if(!IsDockRoot && Height < AbsoluteMinSize.y) SetPanelMinimized(true);
        }

        /// <summary>
        /// New panels cascade from the screen centre by 20 pixels per placement, wrapping back to
        /// 25% of the screen once past 75%. Example on a 1920-wide screen: x runs 960, 980 and so
        /// on, and the increment that reaches 1460 resets it to 480.
        /// </summary>
        public void SetAutoPositionAndSize()
        {
            if (IsDocked) return;
            RectTr.position = _nextPanelPosition;
            _nextPanelPosition += NextPanelPositionOffset;
            if (_nextPanelPosition.x > Screen.width * .75f) _nextPanelPosition = new Vector2(Screen.width * .25f, _nextPanelPosition.y);
            if (_nextPanelPosition.y > Screen.height * .75f) _nextPanelPosition = new Vector2(_nextPanelPosition.x, Screen.height * .25f);
            SetPreferredSize();
            KeepPanelInsideWindow();
        }

        private static readonly Vector2 NextPanelPositionOffset = Vector2.one * 20f;

        /// <summary>
        /// Shared by all panels and read from Screen when the class is first initialized.
        /// </summary>
        private static Vector2 _nextPanelPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);

        public UiFreeMovingRef GetFreeMovingSetting()
        {
            // Captures the section reference, its parameters, the current size and the world
            // position for saving the free layout.
            return new UiFreeMovingRef(SectionRef, SectionRefParams, new Vector2(Width, Height), RectTr.position);
        }

        /// <summary>
        /// Static, so every panel shares the sprites set by the most recent SetTheme call.
        /// </summary>
        private static Sprite _freePanelFill;
        private static Sprite _freePanelBorder;
        private static Sprite _freePanelHeaderShape;

        private static Sprite _dockedPanelFill;
        private static Sprite _dockedPanelBorder;
        private static Sprite _dockedPanelHeaderShape;

        private static Color _freeHeaderBgColor;

        private static Color _dockedHeaderBgColor;
    }
}
