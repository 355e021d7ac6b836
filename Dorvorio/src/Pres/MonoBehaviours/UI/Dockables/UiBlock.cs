/*
 * Abstract base for a UI panel that lives either docked inside a DockGroup or free-floating under
 * the main canvas's free panels root. A docked block is placed purely by anchors, which are
 * fractions of its parent's rect, and keeps a per-side map of neighbours in the same group.
 * SetAnchor is the core step: it moves one edge, clamps it against this block's and the next
 * neighbour's minimum sizes, and moves the neighbour's facing edge to match. DockAt and UnDock use
 * it to split a target block or hand freed space back toward the empty-space block; free blocks
 * are sized through sizeDelta instead. Hover state is tracked in a static shared by all blocks,
 * and layouts are saved and restored through SectionSetting and IndividualLayoutSetting.
 */
using System;
using System.Collections.Generic;
using AlmostEngine.Screenshot;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables {
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class UiBlock : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        protected readonly Vector2 AbsoluteMinSize = new Vector2(150, 160);

        /// <summary>
        /// Smallest size this block may be laid out at; GetMinSize returns the children's total
        /// instead when the block is a DockGroup.
        /// </summary>
        public virtual Vector2 MinimumSize { get; } = new Vector2(150, 160);
        public virtual string[] SectionRefParams { get; } = { };

        /// <summary>
        /// Cached on first access of MainCanvas and shared by every UiBlock.
        /// </summary>
        private static MainCanvas _mainCanvas;

        /// <summary>
        /// Neighbours inside the same dock group, keyed by side. All four sides are seeded with
        /// null, so lookups on those keys never throw. None has no entry, which is why
        /// GetNextAlignBlock and the docking entry points test for None before looking up a
        /// neighbour.
        /// </summary>
        private readonly Dictionary<Alignment, UiBlock> _neighbourBlocks = new Dictionary<Alignment, UiBlock> {
            { Alignment.Top, null },
            { Alignment.Bottom, null },
            { Alignment.Left, null },
            { Alignment.Right, null },
        };


        /// <summary>
        /// OnDock and OnUndock get a handler in InitUiBlock that raises OnAnyLayoutChanges on the
        /// next frame.
        /// </summary>
        public Action OnDock;
        public Action OnUndock;
        public Action OnResized;
        public Action OnDestroying;
        private RectTransform _rectTr;
        private bool _baseIsHovered;
        /// <summary>
        /// True only while DockAt calls itself a second time, so the nested call skips SetMinSize
        /// and OnDock.
        /// </summary>
        private bool _isRetryingDock;
        public bool IsDestroying { get; private set; }
        /// <summary>
        /// Static event raised for layout changes of any block, either directly through
        /// LayoutChanged or deferred by a frame after a dock or undock.
        /// </summary>
        public static Action OnAnyLayoutChanges;

        
        /// <summary>
        /// Defines how this section and other sections are to be calculated when storing the current layout.
        /// </summary>
        public UiSectionRef SectionSetting(bool sizeByPercentage) {
            return new UiSectionRef(SectionRef, SectionRefParams, GetLayoutSize(sizeByPercentage),
                SectionRefChildren);
        }

        public abstract UiManager.UiSectionRef SectionRef { get; }
        public virtual UiSectionRef[] SectionRefChildren { get; }

        protected virtual Vector2 PreferredSize => MinimumSize;

        protected static MainCanvas MainCanvas => _mainCanvas ?? (_mainCanvas = UiManager.Instance.Canvases.MainCanvas);

        protected static DockGroup DockRoot => MainCanvas.DockedPanelsRoot;
        protected static UiEmptySpace UiEmptySpace => MainCanvas.UiEmptySpace;

        public bool IsDockRoot => this == DockRoot;
        public bool IsUiEmptySpace => SectionRef == UiManager.UiSectionRef.Empty;
        public bool IsDockGroup => this is DockGroup;
        /// <summary>
        /// A block counts as docked exactly when its direct parent carries a DockGroup component;
        /// being under the free panels root or unparented gives null.
        /// </summary>
        public DockGroup DockParent => RectTr == null || RectTr.parent == null ? null : RectTr.parent.GetComponent<DockGroup>();

        public bool IsDocked {
            get {
                if (!DockParent) {
                    return false;
                }

                return DockParent;
            }
        }

        /// <summary>
        /// Indicates whether the UiBlock should receive enter/exit related events.
        /// </summary>
        private bool ReceiveHoverEvents => !IsDestroying && !IsDockGroup;
        
        /// <summary>
        /// Only one block in the whole UI is the hovered one at a time; SetHoveredUiBlock replaces
        /// it.
        /// </summary>
        public static UiBlock HoveredUiBlock { get; private set; }
        internal bool IsHoveredUiBlock => HoveredUiBlock == this;

        /// <summary>
        /// Lets a subclass keep IsHovered true for reasons other than being HoveredUiBlock.
        /// </summary>
        protected virtual bool IsHoveredExtras => false;
        
        public BoolWatchable IsHovered = new BoolWatchable(false);
        protected void RefreshIsHovered() {
            IsHovered.Value = IsHoveredUiBlock || IsHoveredExtras;
        }

        public RectTransform RectTr => _rectTr ??
                                       (_rectTr = gameObject.GetComponent<RectTransform>());

        protected Image Image { get; set; }
        protected CanvasGroup CanvasGroup { get; set; }

        /// <summary>
        /// Rect size captured on every pointer down by SaveSizeOnClick.
        /// </summary>
        public Vector3 ScaleOnClick { get; private set; }

        public float Width => RectTr.rect.width;
        public float Height => RectTr.rect.height;

        protected static void LayoutChanged() {
            OnAnyLayoutChanges?.Invoke();
        }

        /// <summary>
        /// Must run once after the block is placed in the hierarchy; it normalises the rect and
        /// wires the pointer and dock events. DockGroups get no Image or CanvasGroup assigned here,
        /// so those properties stay null for them.
        /// </summary>
        public void InitUiBlock() {
            if (!IsDockGroup) {
                Image = gameObject.EnsureComponent<Image>();
                CanvasGroup = gameObject.EnsureComponent<CanvasGroup>();
            } 

            // For a docked block, any non-zero offsets are turned into anchor positions for each
            // edge, using that edge's anchor rect space. ResetOffset then zeroes the offsets so
            // the anchors alone define the rect.
            if (IsDocked) {
                RectTr.pivot = Vector2.one * 0.5f;

                if (RectTr.offsetMin.x != 0 || RectTr.offsetMax.x != 0) {
                    var anchorX = RectTr.rect.position.x * -1;
                    var rectXSpaceFrom = GetAnchorRectSpace(Alignment.Left).rect.position.x;
                    var rectWidthFrom = GetAnchorRectSpace(Alignment.Left).rect.width;
                    SetAnchor(Alignment.Left, (anchorX + rectXSpaceFrom) / rectWidthFrom);
                    var anchorXMax = RectTr.rect.position.x * -1 + Width;
                    var rectXMax = GetAnchorRectSpace(Alignment.Right).rect.position.x;
                    var rectMaxWidth = GetAnchorRectSpace(Alignment.Right).rect.width;
                    SetAnchor(Alignment.Right, (anchorXMax + rectXMax) / rectMaxWidth);
                }

                if (RectTr.offsetMin.y != 0 || RectTr.offsetMax.y != 0) {
                    var anchorY = RectTr.rect.position.y * -1;
                    // The vertical edges add the origin term of the rect space, as the
                    // horizontal ones do.
                    var rectYSpaceFrom = GetAnchorRectSpace(Alignment.Bottom).rect.height;
                    var rectYOrigin = GetAnchorRectSpace(Alignment.Bottom).rect.position.y;
                    SetAnchor(Alignment.Bottom, (anchorY + rectYOrigin) / rectYSpaceFrom);
                    var anchorYMax = RectTr.rect.position.y * -1 + Height;
                    var rectYMax = GetAnchorRectSpace(Alignment.Top).rect.height;
                    var rectYMaxOrigin = GetAnchorRectSpace(Alignment.Top).rect.position.y;
                    SetAnchor(Alignment.Top, (anchorYMax + rectYMaxOrigin) / rectYMax);
                }

                ResetOffset();
            }

            // A free block is anchored at the parent's centre, so its size comes only from
            // sizeDelta.
            if (!IsDocked) {
                RectTr.SetAnchors(Vector2.one * 0.5f);
            }

            //Clamps size to never be 0 at legacy layouts to keep compatibility
            SetLinearSize(Alignment.Left, Width, true);
            SetLinearSize(Alignment.Bottom, Height, true);

            // Subscribes to the global pointer-down event; the handler is removed again through
            // OnDestroying.
            InitSaveSizeOnClick();

            OnDock += InvokeLayoutChanges;
            OnUndock += InvokeLayoutChanges;
            return;

            // Deferred by one frame through InputHandler under the id of OnAnyLayoutChanges, so
            // listeners see the hierarchy after the dock or undock has settled.
            void InvokeLayoutChanges() => InputHandler.Instance.CallNextFrameId(nameof(OnAnyLayoutChanges),
                () => OnAnyLayoutChanges?.Invoke());
        }

        protected void InitSaveSizeOnClick() {
            InputHandler.OnPointerDown += SaveSizeOnClick;
            OnDestroying += () => { InputHandler.OnPointerDown -= SaveSizeOnClick; };
        }

        /// <summary>
        /// Keeps the size as it was at the moment of the press, readable through ScaleOnClick.
        /// </summary>
        protected void SaveSizeOnClick() {
            if (RectTr == null) {
                Debug.LogError("RectTr is null in UiBlock.cs");
                return;
            }
            ScaleOnClick = RectTr.rect.size;
        }

        [UsedImplicitly]
        private void OnRectTransformDimensionsChange()
        {
            OnResized?.Invoke();
        }

        /// <summary>
        /// Takes this block out of its dock group and gives its space to the neighbours. The freed
        /// space goes toward the empty-space block when a path to it exists, and otherwise to a
        /// neighbour along the group's axis. The block ends up free-moving, centred and at its
        /// preferred size.
        /// </summary>
        public void UnDock() {
            if (UiManager.Instance == null) return;
            // Free blocks and the dock root itself have nothing to leave.
            if (!IsDocked || IsDockRoot || !DockParent) return;
            // The last block directly under the dock root stays docked, so the root never becomes
            // empty.
            if (transform.parent == MainCanvas.DockedPanelsRoot && transform.parent.childCount == 1) return;

            var undockDirection = GetMapUiBlockDirection();
            var alignBlock = GetNextAlignBlock(undockDirection);
            var dockLayout = DockParent;

            // Path to the empty space found. The blocks between this one and the empty space slide
            // toward the gap by this block's span. Example: this block spans 0.4–0.6 and the empty
            // space lies to the right, so the next block's left edge moves from 0.6 to 0.4.
            if (undockDirection != Alignment.None) {
                alignBlock.ShiftPosition(undockDirection, GetAnchor(undockDirection) - GetAnchor(undockDirection.Opposite()));
                SetFreeMovingParent();
                dockLayout.Refresh(false);
            }
            else {
                // No path to the empty space: a neighbour along the group's axis is chosen to
                // absorb the space. Right and Bottom are checked last, so they win over Left and
                // Top when both exist.
                switch (DockParent.ContentAlignment) {
                    case AlignmentAxis.Horizontal:
                        if (GetAlignBlock(Alignment.Left)) undockDirection = Alignment.Left;
                        if (GetAlignBlock(Alignment.Right)) undockDirection = Alignment.Right;
                        break;
                    case AlignmentAxis.Vertical:
                        if (GetAlignBlock(Alignment.Top)) undockDirection = Alignment.Top;
                        if (GetAlignBlock(Alignment.Bottom)) undockDirection = Alignment.Bottom;
                        break;
                }

                SetFreeMovingParent();
                dockLayout.Refresh(false);

                // Looked up again after the refresh, because the block has just been moved to the
                // free panels root.
                alignBlock = GetNextAlignBlock(undockDirection);

                dockLayout.Refresh(false);
                if (alignBlock && alignBlock.IsDocked) {
                    var anchorSize = alignBlock.RectTr.rect.size;
                    var direction = alignBlock.GetMapUiBlockDirection();

                    // The absorbing block's anchors become the union of its own rect and the one
                    // this block left. Example: 0.2–0.4 and 0.4–0.7 on x give 0.2–0.7.
                    var newAnchorMin = new Vector2(Mathf.Min(RectTr.anchorMin.x, alignBlock.RectTr.anchorMin.x),
                        Mathf.Min(RectTr.anchorMin.y, alignBlock.RectTr.anchorMin.y));
                    var newAnchorMax = new Vector2(Mathf.Max(RectTr.anchorMax.x, alignBlock.RectTr.anchorMax.x),
                        Mathf.Max(RectTr.anchorMax.y, alignBlock.RectTr.anchorMax.y));
                    alignBlock.RectTr.SetAnchors(newAnchorMin, newAnchorMax);
                    alignBlock.ResetOffset();

                    // When the absorbing block has a path to the empty space, each block along
                    // that path re-applies its current size from its near edge. Through SetAnchor
                    // this re-syncs each following edge and clamps it to minimum sizes; the walk
                    // stops at the empty space or when a neighbour is missing.
                    if (direction != Alignment.None) {
                        var nextAnchorSize = anchorSize;
                        var nextUiBlock = alignBlock;

                        while (!nextUiBlock.IsUiEmptySpace) {
                            nextAnchorSize = nextUiBlock.RectTr.rect.size;
                            var setValue = direction.GetAxis() == AlignmentAxis.Horizontal
                                ? nextAnchorSize.x
                                : nextAnchorSize.y;
                            nextUiBlock.SetLinearSize(direction.Opposite(), setValue);
                            nextUiBlock = nextUiBlock.GetAlignBlock(direction);
                            if (!nextUiBlock) break;
                        }
                    }
                }
            }

            // Neighbour links only have meaning inside a dock group, so a free block keeps none.
            ClearAllNeighbours();
            RectTr.pivot = Vector2.one * 0.5f;
            RectTr.anchorMin = Vector2.one * 0.5f;
            RectTr.anchorMax = Vector2.one * 0.5f;
            // GetPreferredSize gives a DockGroup its children's total minimum size; other blocks
            // use PreferredSize, capped by SetSizeDelta.
            SetSizeDelta(GetPreferredSize(), true);

            // The group that was left is refreshed only after the block is gone, then listeners
            // are told.
            dockLayout.Refresh(true);
            OnUndock?.Invoke();
        }
        
        
        /// <summary>
        /// Docks this block against onSide of a docked target by splitting the target's area. The
        /// split happens inside the target's group when the side runs along that group's axis.
        /// Otherwise the target is wrapped in a new DockGroup on the crossing axis. Afterwards this
        /// block is shrunk toward its minimum size so the target keeps the rest.
        /// </summary>
        public void DockAt(UiBlock uiBlockTarget, Alignment onSide) {
            if (!UiManager.Instance) return;
            if (!uiBlockTarget || onSide == Alignment.None) return;
            // Already the target's neighbour on that side, so nothing would change.
            if (GetAlignBlock(onSide.Opposite()) == uiBlockTarget) return;
            if (!uiBlockTarget.IsDocked) return;

            if (IsDocked) UnDock();
            ResetOffset();
            // Checked before any retargeting below, against the original target's group.
            var layoutMatchesDirection = IsAlignmentMatchingDirection(onSide, uiBlockTarget.DockParent.ContentAlignment);
            var hasEnoughLooseSpace = uiBlockTarget.HasSufficientExtraSpace(onSide, GetMinSize());
            // When the target cannot hold both minimum sizes, the same seam can be taken from the
            // other side. The block docks on the opposite side of the target's neighbour if that
            // neighbour has more to spare. Example on the vertical axis: target 300 px and this
            // block's minimum 160 leave 140; a neighbour of 500 px with minimum 160 leaves 340, so
            // the neighbour is used instead.
            if (!hasEnoughLooseSpace && uiBlockTarget.GetAlignBlock(onSide))
                switch (onSide) {
                    case Alignment.Top:
                    case Alignment.Bottom:
                        if(uiBlockTarget.Height - GetMinSize().y < uiBlockTarget.GetAlignBlock(onSide).Height - uiBlockTarget.GetAlignBlock(onSide).GetMinSize().y)
                        {
                            uiBlockTarget = uiBlockTarget.GetAlignBlock(onSide);
                            onSide = onSide.Opposite();
                        }

                        break;
                    case Alignment.Left:
                    case Alignment.Right:
                        if (uiBlockTarget.Width - GetMinSize().x < uiBlockTarget.GetAlignBlock(onSide).Width - uiBlockTarget.GetAlignBlock(onSide).GetMinSize().x)
                        {
                            uiBlockTarget = uiBlockTarget.GetAlignBlock(onSide);
                            onSide = onSide.Opposite();
                        }

                        break;
                }

            // Same axis: the target's span is halved and this block takes the half facing onSide.
            // Example with Top: target y 0.2–0.6 becomes 0.2–0.4, and this block gets 0.4–0.6.
            if (layoutMatchesDirection) {
                SetParent(uiBlockTarget.DockParent.RectTr);

                var anchorMin = uiBlockTarget.RectTr.anchorMin;
                var anchorMax = uiBlockTarget.RectTr.anchorMax;

                switch (onSide) {
                    case Alignment.Top:
                        RectTr.anchorMin = new Vector2(anchorMin.x, anchorMin.y + (anchorMax.y - anchorMin.y) / 2);
                        RectTr.anchorMax = anchorMax;
                        uiBlockTarget.RectTr.anchorMax = new Vector2(anchorMax.x, RectTr.anchorMin.y);
                        break;
                    case Alignment.Bottom:
                        RectTr.anchorMin = anchorMin;
                        RectTr.anchorMax = new Vector2(anchorMax.x, anchorMax.y - (anchorMax.y - anchorMin.y) / 2);
                        uiBlockTarget.RectTr.anchorMin = new Vector2(anchorMin.x, RectTr.anchorMax.y);
                        break;
                    case Alignment.Left:
                        RectTr.anchorMin = anchorMin;
                        RectTr.anchorMax = new Vector2(anchorMax.x - (anchorMax.x - anchorMin.x) / 2, anchorMax.y);
                        uiBlockTarget.RectTr.anchorMin = new Vector2(RectTr.anchorMax.x, anchorMin.y);
                        break;
                    case Alignment.Right:
                        RectTr.anchorMin = new Vector2(anchorMin.x + (anchorMax.x - anchorMin.x) / 2, anchorMin.y);
                        RectTr.anchorMax = anchorMax;
                        uiBlockTarget.RectTr.anchorMax = new Vector2(RectTr.anchorMin.x, anchorMax.y);
                        break;
                }

                uiBlockTarget.ResetOffset();
                ResetOffset();
                DockParent.Refresh(true);

                // A zero size after the split makes the call run again with the same arguments. The
                // retry runs at most once and leaves SetMinSize and OnDock to this call.
                if ((Width == 0 || Height == 0) && !_isRetryingDock) {
                    print("docking bug");
                    _isRetryingDock = true;
                    DockAt(uiBlockTarget, onSide);
                    _isRetryingDock = false;
                }
            }

            // Crossing axis: a new DockGroup takes over the target's anchor rect, and both blocks
            // are stretched to fill it. Recording the target as the neighbour before SetAnchor
            // makes that call move the target's edge to 0.5 as well, within both minimum sizes.
            // Top and Bottom give the group a vertical axis, Left and Right a horizontal one.
            if (!layoutMatchesDirection) {
                var prevDockParent = uiBlockTarget.DockParent;
                var dockGroup = UiSetupProvider.NewRectTransformObject("DockGroup", uiBlockTarget.DockParent, null).gameObject.AddComponent<DockGroup>();
                dockGroup.RectTr.anchorMin = uiBlockTarget.RectTr.anchorMin;
                dockGroup.RectTr.anchorMax = uiBlockTarget.RectTr.anchorMax;
                dockGroup.ResetOffset();

                uiBlockTarget.SetParent(dockGroup);
                SetParent(dockGroup.RectTr);

                var direction = AlignmentAxis.Horizontal;

                uiBlockTarget.Stretch();
                Stretch();

                _neighbourBlocks[onSide.Opposite()] = uiBlockTarget;

                switch (onSide) {
                    case Alignment.Top:
                        SetAnchor(onSide.Opposite(), 0.5f, true);
                        direction = AlignmentAxis.Vertical;
                        break;
                    case Alignment.Bottom:
                        SetAnchor(onSide.Opposite(), 0.5f, true);
                        direction = AlignmentAxis.Vertical;
                        break;
                    case Alignment.Left:
                        SetAnchor(onSide.Opposite(), 0.5f, true);
                        direction = AlignmentAxis.Horizontal;
                        break;
                    case Alignment.Right:
                        SetAnchor(onSide.Opposite(), 0.5f, true);
                        direction = AlignmentAxis.Horizontal;
                        break;
                }

                uiBlockTarget.ResetOffset();
                ResetOffset();

                if (prevDockParent) prevDockParent.Refresh(true);
                dockGroup.Init(direction);
            }

            // SetMinSize asks this block's inner edge to move all the way to its outer edge;
            // SetAnchor's clamp stops it at the minimum size. Example: anchors 0.4–0.6 in a 1000
            // px space with a 160 px minimum, docked on Top, become 0.44–0.6.
            if (_isRetryingDock) return;
            SetMinSize(onSide);
            OnDock?.Invoke();
        }
      
        private void SafeAnchors()
        {
            ApplyAnchorsClamped(RectTr.anchorMin, RectTr.anchorMax);
        }
        
        /// <summary>
        /// Clamps the current anchors to 0..1, then pins every edge with no local neighbour to the
        /// parent's matching edge. Outer blocks therefore always reach the group's borders.
        /// </summary>
        internal void ApplyAnchorsClamped(Vector2 anchorMin, Vector2 anchorMax) 
        {
            float ClampF(float value) => Mathf.Clamp(value, 0f, 1f);
            Vector2 ClampV(Vector2 value) => new Vector2(ClampF(value.x), ClampF(value.y));

            anchorMin = ClampV(RectTr.anchorMin);
            anchorMax = ClampV(RectTr.anchorMax);
            
            if (!HasLocalNeighbour(Alignment.Top)) {
                anchorMax.y = 1f;
            }

            if (!HasLocalNeighbour(Alignment.Bottom)) {
                anchorMin.y = 0f;
            }

            if (!HasLocalNeighbour(Alignment.Left)) {
                anchorMin.x = 0f;
            }

            if (!HasLocalNeighbour(Alignment.Right)) {
                anchorMax.x = 1f;
            }

            RectTr.SetAnchors(anchorMin, anchorMax);
            ResetOffset();
        }

        /// <summary>
        /// Moves one edge of a docked block to value, a fraction of the parent. The lower bound
        /// keeps this block at its minimum size, measured from its other edge; the upper bound
        /// leaves the next block in that direction its minimum size. The neighbour's facing edge is
        /// then set to the same value, so the two never overlap or leave a gap.
        /// </summary>
        public void SetAnchor(Alignment onSide, float value, bool overrideMinSize = false) {
            if (onSide == Alignment.None || !IsDocked) return;

            // If the parent group is already smaller than its children's total minimum on this
            // axis, the group resizes its children itself and this edge is left alone.
            switch (onSide) {
                case Alignment.Top:
                case Alignment.Bottom:
                    if (DockParent.Height < DockParent.GetTotalMinSize().y) {
                        DockParent.SimpleForceChildBlockSize();
                        return;
                    }

                    break;
                case Alignment.Left:
                case Alignment.Right:
                    if (DockParent.Width < DockParent.GetTotalMinSize().x) {
                        DockParent.SimpleForceChildBlockSize();
                        return;
                    }
                    break;
            }

            var oppositeSide = onSide.Opposite();
            var nextAlignBlock = GetNextAlignBlock(onSide);
            var minAnchorClamp = 0f;
            var maxAnchorClamp = 1f;
            var anchorRange = FloatRange.One;

            // Helper to clamp anchor values within the anchor range
            float ClampAnchor(float a) => anchorRange.Clamp(a);

            switch (onSide) {
                case Alignment.Top:
                    // Example for Top: next block top 0.9 with 100 px minimum in a 1000 px space,
                    // and this block bottom 0.3 with 160 px minimum, give a range of 0.46–0.8.
                    if (nextAlignBlock) {
                        maxAnchorClamp = nextAlignBlock.RectTr.anchorMax.y -
                                         (nextAlignBlock.GetMinSize().y /
                                         nextAlignBlock.GetAnchorRectSpace(oppositeSide).rect.height);
                        var dockGroup = nextAlignBlock as DockGroup;
                        // A DockGroup neighbour is asked to keep its children's minimum sizes on
                        // the side that faces this block.
                        dockGroup?.KeepChildBlocksMinSize(oppositeSide);
                    }
                    else value = 1;

                    minAnchorClamp = ((GetMinSize().y / GetAnchorRectSpace(onSide).rect.height) + RectTr.anchorMin.y);

                    value = Mathf.Clamp(value, minAnchorClamp, maxAnchorClamp);
                    RectTr.anchorMax = new Vector2(RectTr.anchorMax.x, ClampAnchor(value));

                    if (nextAlignBlock) {
                        nextAlignBlock.RectTr.anchorMin = new Vector2(nextAlignBlock.RectTr.anchorMin.x, RectTr.anchorMax.y);
                        nextAlignBlock.ResetOffset();
                    }
                    break;
                case Alignment.Bottom:
                    if (nextAlignBlock) {
                        minAnchorClamp = (nextAlignBlock.RectTr.anchorMin.y +
                                          (nextAlignBlock.GetMinSize().y / nextAlignBlock.GetAnchorRectSpace(oppositeSide).rect.height));
                        var dockGroup = nextAlignBlock as DockGroup;
                        dockGroup?.KeepChildBlocksMinSize(oppositeSide);
                    }
                    else value = 0;

                    maxAnchorClamp = RectTr.anchorMax.y - (GetMinSize().y / GetAnchorRectSpace(onSide).rect.height);
                    value = Mathf.Clamp(value, minAnchorClamp, maxAnchorClamp);
                    RectTr.anchorMin = new Vector2(RectTr.anchorMin.x, ClampAnchor(value));

                    if (nextAlignBlock) {
                        nextAlignBlock.RectTr.anchorMax =
                            new Vector2(nextAlignBlock.RectTr.anchorMax.x, RectTr.anchorMin.y);
                        nextAlignBlock.ResetOffset();
                    }
                    break;
                case Alignment.Left:
                    if (nextAlignBlock) {
                        minAnchorClamp = nextAlignBlock.RectTr.anchorMin.x +
                                         (nextAlignBlock.GetMinSize().x / nextAlignBlock.GetAnchorRectSpace(oppositeSide).rect.width);
                        var dockGroup = nextAlignBlock as DockGroup;
                        dockGroup?.KeepChildBlocksMinSize(oppositeSide);
                    }
                    else value = 0;

                    maxAnchorClamp = (RectTr.anchorMax.x - (GetMinSize().x / GetAnchorRectSpace(onSide).rect.width));
                    value = Mathf.Clamp(value, minAnchorClamp, maxAnchorClamp);
                    RectTr.anchorMin = new Vector2(ClampAnchor(value), RectTr.anchorMin.y);

                    if (nextAlignBlock) {
                        nextAlignBlock.RectTr.anchorMax =
                            new Vector2(RectTr.anchorMin.x, nextAlignBlock.RectTr.anchorMax.y);
                        nextAlignBlock.ResetOffset();
                    }
                    break;
                case Alignment.Right:
                    if (nextAlignBlock) {
                        maxAnchorClamp = nextAlignBlock.RectTr.anchorMax.x -
                                         (nextAlignBlock.GetMinSize().x / nextAlignBlock.GetAnchorRectSpace(oppositeSide).rect.width);
                        var dockGroup = nextAlignBlock as DockGroup;
                        dockGroup?.KeepChildBlocksMinSize(oppositeSide);
                    }
                    else value = 1;

                    minAnchorClamp = (GetMinSize().x / GetAnchorRectSpace(onSide).rect.width + RectTr.anchorMin.x);
                    value = Mathf.Clamp(value, minAnchorClamp, maxAnchorClamp);
                    RectTr.anchorMax = new Vector2(ClampAnchor(value), RectTr.anchorMax.y);

                    if (nextAlignBlock) {
                        nextAlignBlock.RectTr.anchorMin =
                            new Vector2(RectTr.anchorMax.x, nextAlignBlock.RectTr.anchorMin.y);
                        nextAlignBlock.ResetOffset();
                    }
                    break;
            }
            SafeAnchors();
        }

        /// <summary>
        /// Reads the anchor coordinate of one edge; None and any other value throw.
        /// </summary>
        public float GetAnchor(Alignment side)
        {
            switch (side) {
                case Alignment.Top:
                    return RectTr.anchorMax.y;
                case Alignment.Bottom:
                    return RectTr.anchorMin.y;
                case Alignment.Left:
                    return RectTr.anchorMin.x;
                case Alignment.Right:
                    return RectTr.anchorMax.x;
                default:
                    throw new ArgumentOutOfRangeException(nameof(side), side, null);
            }
        }

        /// <summary>
        /// The alignment names the edge that stays fixed, and the opposite edge is moved so the
        /// block measures size pixels. Docked example: top at 0.8 with size 200 in a 1000 px space
        /// puts the bottom at 0.6, subject to SetAnchor's clamp.
        /// </summary>
        public void SetLinearSize(Alignment alignment, float size, bool capSize = false) {
            if (alignment == Alignment.None) return;
            var opposite = alignment.Opposite();
            if (capSize && size > MinimumSize.x * 2) size = MinimumSize.x;
            if (IsDocked) {
                var rectSpace = GetAnchorRectSpace(opposite);

                var anchor = 0f;
                var valToApi = 0f;

                switch (alignment) {
                    case Alignment.Top:
                        valToApi = size / rectSpace.rect.height;
                        anchor = RectTr.anchorMax.y - valToApi;
                        break;
                    case Alignment.Bottom:
                        valToApi = size / rectSpace.rect.height;
                        anchor = RectTr.anchorMin.y + valToApi;
                        break;
                    case Alignment.Left:
                        valToApi = size / rectSpace.rect.width;
                        anchor = RectTr.anchorMin.x + valToApi;
                        break;
                    case Alignment.Right:
                        valToApi = size / rectSpace.rect.width;
                        anchor = RectTr.anchorMax.x - valToApi;
                        break;
                }

                SetAnchor(opposite, anchor);
                ResetOffset();
            }
            else {
                switch (alignment) {
                    case Alignment.Top:
                        RectTr.SetPivot(new Vector2(RectTr.pivot.x, 1));
                        SetSizeDelta(new Vector2(RectTr.sizeDelta.x, Mathf.Max( GetMinSize().y,size)), capSize);
                        break;
                    case Alignment.Bottom:
                        RectTr.SetPivot(new Vector2(RectTr.pivot.x, 0));
                        SetSizeDelta(new Vector2(RectTr.sizeDelta.x,  Mathf.Max( GetMinSize().y,size)), capSize);
                        break;
                    case Alignment.Left:
                        RectTr.SetPivot(new Vector2(0, RectTr.pivot.y));
                        SetSizeDelta(new Vector2(Mathf.Max( GetMinSize().x,size), RectTr.sizeDelta.y), capSize);

                        break;
                    case Alignment.Right:
                        RectTr.SetPivot(new Vector2(1, RectTr.pivot.y));
                        SetSizeDelta( new Vector2( Mathf.Max( GetMinSize().x,size), RectTr.sizeDelta.y), capSize);
                        break;
                }

                RectTr.SetPivot(Vector2.one * 0.5f);
            }
        }

        public void SetMinimumSize() => SetSize(MinimumSize);
        public void SetPreferredSize() => SetSize(PreferredSize);
        private void SetSize(Vector2 size) {
            if (IsDocked) {
                // Passes size.y to the vertical call and size.x to the horizontal one.
                SetLinearSize(Alignment.Top, size.y, true);
                SetLinearSize(Alignment.Left, size.x, true);
            } 
            else
                SetSizeDelta(size, true);
        }

        /// <summary>
        /// Asks the edge opposite fromSide to move onto the fromSide edge; SetAnchor's clamp stops
        /// it at this block's minimum size, or at the neighbour's limit.
        /// </summary>
        public void SetMinSize(Alignment fromSide) {
            switch (fromSide) {
                case Alignment.Top:
                    SetAnchor(fromSide.Opposite(), RectTr.anchorMax.y);
                    break;
                case Alignment.Bottom:
                    SetAnchor(fromSide.Opposite(), RectTr.anchorMin.y);
                    break;
                case Alignment.Left:
                    SetAnchor(fromSide.Opposite(), RectTr.anchorMin.x);
                    break;
                case Alignment.Right:
                    SetAnchor(fromSide.Opposite(), RectTr.anchorMax.x);
                    break;
            }
        }

        /// <summary>
        /// Pixels beyond the minimum size on each axis, floored at 0. Example: width 400 with
        /// minimum 150 gives 250.
        /// </summary>
        public Vector2 GetLeftoverSpace() {
            return new Vector2(Mathf.Max(0, RectTr.rect.width - GetMinSize().x),
                Mathf.Max(0, RectTr.rect.height - GetMinSize().y));
        }

        /// <summary>
        /// Takes over the rect of the parent group, unless that group is the dock root. The group
        /// is moved to the free panels root and then destroyed.
        /// </summary>
        public void ReplaceDockParent() {
            if (!IsDocked || !DockParent || DockParent.IsDockRoot) return;
            var oldDockParent = DockParent;
            SwitchPlaces(DockParent, false);
            if (oldDockParent) Destroy(oldDockParent.gameObject);
        }

        /// <summary>
        /// Copies the other block's RectTransform state onto this one. With switchBack the other
        /// block gets this block's earlier state; otherwise it is sent to the free panels root.
        /// </summary>
        public void SwitchPlaces(UiBlock switchBlock, bool switchBack = true) {
            var cacheSize = GetRectTransformState();

            SetRectTransformState(switchBlock.GetRectTransformState());

            if (switchBack) {
                switchBlock.SetRectTransformState(cacheSize);
                switchBlock.DockParent?.Refresh(true);
            }
            else switchBlock.SetFreeMovingParent();

            DockParent?.Refresh(false);
        }

        public void SetFreeMovingParent() => SetParent(MainCanvas.FreePanelsRoot);

        /// <summary>
        /// Returns the overall size for all <see cref="UiBlock"/>s that are affected when <see cref="SetAnchor"/> on given side
        /// </summary>
        public RectTransform GetAnchorRectSpace(Alignment onSide) {
            // Starts from the parent's rect. An edge with no local neighbour is an outer edge of
            // the group, so the lookup climbs to the group's own space for that side.
            if (onSide == Alignment.None) return null;
            var space = transform.parent.RectTr();
            if (IsDocked && !GetAlignBlock(onSide)) space = DockParent.GetAnchorRectSpace(onSide);
            return space;
        }

        /// <summary>
        /// Both minimum sizes must fit with room to spare: height 320 with minimums 160 and 160
        /// gives false.
        /// </summary>
        public bool HasSufficientExtraSpace(Alignment onSide, Vector2 newNeighbourMinSize) {
            switch (onSide) {
                case Alignment.None:
                    return false;
                case Alignment.Top:
                case Alignment.Bottom:
                    if (Height <= GetMinSize().y + newNeighbourMinSize.y) return false;
                    break;
                case Alignment.Left:
                case Alignment.Right:
                    if (Width <= GetMinSize().x + newNeighbourMinSize.x) return false;
                    break;
            }

            return true;
        }

        public Vector2 GetPreferredSize() => this is DockGroup dockGroup ? dockGroup.GetTotalMinSize() : PreferredSize;
        public Vector2 GetMinSize() => this is DockGroup dockGroup ? dockGroup.GetTotalMinSize() : MinimumSize;

        public void SetAlignBlock(UiBlock uiBlock, Alignment onside) =>
            _neighbourBlocks[onside] = uiBlock;

        public UiBlock GetAlignBlock(Alignment onSide) => _neighbourBlocks[onSide];
        public bool HasLocalNeighbour(Alignment onSide) => _neighbourBlocks[onSide] != null;

        /// <summary>
        /// Returns the local neighbour, or climbs through the enclosing groups until one has a
        /// neighbour on that side; at the dock root there is none.
        /// </summary>
        public UiBlock GetNextAlignBlock(Alignment onSide) {
            if (onSide == Alignment.None) return null;
            if (GetAlignBlock(onSide)) return GetAlignBlock(onSide);
            if (IsDockRoot) return null;
            return DockParent?.GetNextAlignBlock(onSide);
        }


        public bool IsAlignmentMatchingDirection(Alignment alignment, AlignmentAxis direction) {
            if (alignment == Alignment.None) return false;
            switch (direction) {
                case AlignmentAxis.Horizontal:
                    if (alignment is Alignment.Left or Alignment.Right) return true;
                    break;
                case AlignmentAxis.Vertical:
                    if (alignment is Alignment.Top or Alignment.Bottom) return true;
                    break;
               }

          return false;
        }

        /// <summary>
        /// Walks the neighbour chain on each side, Top through Right in enum order, and returns the
        /// first side that reaches the empty-space block. A group on the crossing axis that
        /// contains the empty space also counts. None for free blocks and for the empty space
        /// itself.
        /// </summary>
        public Alignment GetMapUiBlockDirection() {
            if (!IsDocked || IsUiEmptySpace) return Alignment.None;

            for (var side = Alignment.Top; side <= Alignment.Right; side++) {
                var blockMapping = this;
                while (blockMapping.GetAlignBlock(side)) {
                    blockMapping = blockMapping.GetAlignBlock(side);
                    if (blockMapping.IsUiEmptySpace) return side;
                    if (blockMapping is DockGroup dockGroup && dockGroup.ContentAlignment == DockParent.ContentAlignment.Opposite() && dockGroup.ContainsEmptySpace()) return side; 
                }
            }

            return Alignment.None;
        }

        /// <summary>
        /// Moves the edge facing the freed space by anchorSize. Only blocks that themselves have a
        /// path to the empty space move their far edge too and pass the shift on. A block without a
        /// path, such as the empty space, just grows into the gap and ends the chain.
        /// </summary>
        internal void ShiftPosition(Alignment direction, float anchorSize) {
            var opposite = direction.Opposite();
            var anchor = GetAnchor(opposite);
            RectTr.SetSingleAnchor(opposite, anchor - anchorSize, true);

            if (GetMapUiBlockDirection() == Alignment.None) return;
            var anchorMax = GetAnchor(direction);
            RectTr.SetSingleAnchor(direction, anchorMax - anchorSize, true);

            GetNextAlignBlock(direction)?.ShiftPosition(direction, anchorSize);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            _baseIsHovered = true;
            TryPointerEnter();
        }

        public void OnPointerExit(PointerEventData eventData) {
            _baseIsHovered = false;
            TryPointerExit();
        }

        /// <summary>
        /// Ignored while already hovered, so repeated enter calls do not reset the shared hovered
        /// block.
        /// </summary>
        protected void TryPointerEnter() {
            if (!ReceiveHoverEvents) return;
            if (IsHovered) return;
            SetHoveredUiBlock(this);
            MouseEnter();
        }

        protected void TryPointerExit() {
            if (!ReceiveHoverEvents) return;
            if (!IsHovered) return;
            SetHoveredUiBlock(null);
            MouseExit();
        }

        public virtual void MouseEnter() {
        }

        public virtual void MouseExit() {
        }

        /// <summary>
        /// Both the old and the new block re-evaluate IsHovered, so listeners on the one losing
        /// focus are notified too.
        /// </summary>
        internal static void SetHoveredUiBlock(UiBlock block) {
            var previousBlocked = HoveredUiBlock;

            HoveredUiBlock = block;
            previousBlocked?.RefreshIsHovered();
            HoveredUiBlock?.RefreshIsHovered();
        }

        #region Docking

        /// <summary>
        /// Checks whether testForDocking fits on the hovered side of this block. If this block
        /// lacks spare room, the neighbour on that side is tried and the drop retargets to that
        /// neighbour's opposite side. The alignment is stored in corner form; GenericPanelDrop
        /// converts it back.
        /// </summary>
        private DockValidation ValidateDocking(UiBlock testForDocking, Alignment alignment) {
            var dockValidation = new DockValidation {
                IsActive = alignment != Alignment.None,
                Alignment = alignment.GetCornerAlignment(),
                Section = this
            };

            if (!dockValidation.IsActive) return dockValidation;

            switch (alignment) {
                case Alignment.Top:
                case Alignment.Bottom:
                    dockValidation.IsValid = GetLeftoverSpace().y >= testForDocking.GetMinSize().y;

                    if (dockValidation.IsValid) break;
                    var alignBlock = GetAlignBlock(alignment);

                    if (!alignBlock) break;
                    dockValidation.IsValid = alignBlock.GetLeftoverSpace().y >= testForDocking.GetMinSize().y;
                    dockValidation.Section = alignBlock;
                    dockValidation.Alignment = alignment.Opposite().GetCornerAlignment();

                    break;
                case Alignment.Left:
                case Alignment.Right:
                    dockValidation.IsValid = GetLeftoverSpace().x >= testForDocking.GetMinSize().x;

                    if (!dockValidation.IsValid) {
                        var alignNeighbur = GetAlignBlock(alignment);
                        if (!alignNeighbur) break;
                        dockValidation.IsValid = alignNeighbur.GetLeftoverSpace().x >= testForDocking.GetMinSize().x;
                        dockValidation.Section = alignNeighbur;
                        dockValidation.Alignment = alignment.Opposite().GetCornerAlignment();
                    }

                    break;
            }

            return dockValidation;
        }

        protected DockValidation GenericDockValidation(UiBlock dragged) {
            // Only a free block dragged over a docked one can dock; every other combination yields
            // DockValidation.None.
            if (!IsDocked || dragged.IsDocked) return DockValidation.None;

            var alignment = GetHoverArea();
            return ValidateDocking(dragged, alignment);
        }

        protected void GenericPanelDrop(UiBlock dropped) {
            var alignment = GetHoverArea();
            var validation = ValidateDocking(dropped, alignment);

            if (validation.IsValid) dropped.DockAt(validation.Section, validation.Alignment.GetAlignment());
        }

        public virtual DockValidation OnDragHover(UiBlock dragged) => GenericDockValidation(dragged);
        public virtual void OnPanelDropped(UiBlock dropped) => GenericPanelDrop(dropped);

        #endregion

        public Alignment GetHoverArea() => RectTr.GetDockingHoverArea(UnityEngine.Input.mousePosition);

        /// <summary>
        /// 0 without a dock parent. Otherwise the span along the parent's axis, either as an anchor
        /// fraction (0.25–0.75 gives 0.5) or in pixels.
        /// </summary>
        protected float GetLayoutSize(bool percentage) {
            if (!DockParent) return 0;
            return DockParent.ContentAlignment switch {
                AlignmentAxis.Horizontal => percentage ? RectTr.anchorMax.x - RectTr.anchorMin.x : Width,
                AlignmentAxis.Vertical => percentage ? RectTr.anchorMax.y - RectTr.anchorMin.y : Height,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        #region Free Moving Settings

        /// <summary>
        /// Docked blocks ignore free-moving settings. Invalid settings fall back to the panel's
        /// automatic placement when this is a UiPanel. Valid ones centre the anchors, apply the
        /// stored position and capped size, and keep the rect inside the parent.
        /// </summary>
        public void SetFreeMovingSetting(UiFreeMovingRef.Settings settings) {
            if (IsDocked) return;
            SetFreeMovingParent();

            if (!settings.IsValid) {
                (this as UiPanel)?.SetAutoPositionAndSize();
                return;
            }

            var size = settings.Size;
            if (size.x > MinimumSize.x * 2) size.x = MinimumSize.x;

            RectTr.SetAnchors(Vector2.one * 0.5f);
            RectTr.position = settings.Position;
            
            SetSizeDelta(settings.Size, true);

            RectTr.KeepInBounds(transform.parent.RectTr());
            OnFreeMovingSettingsAssigned();
        }

        /// <summary>
        /// With capSizes, an oversized value falls back to the preferred size: width above twice
        /// preferred, height above 1.5 times preferred. Example: preferred 150×160 turns a 400
        /// width into 150 and a 250 height into 160, but keeps 300×200.
        /// </summary>
        protected void SetSizeDelta(Vector2 size, bool capSizes)
        {
            if (capSizes)
            {
                if (size.x > PreferredSize.x * 2) size.x = PreferredSize.x; 
                
                if (size.y > PreferredSize.y * 1.5f) size.y = PreferredSize.y; 
            }
            RectTr.sizeDelta = size;
        }
        

        protected virtual void OnFreeMovingSettingsAssigned() { }

        #endregion

        /// <summary>
        /// Either field may be null on DockGroups, since InitUiBlock assigns them only for other
        /// blocks.
        /// </summary>
        public void SetRaycastTarget(bool value) {
            if (Image) Image.raycastTarget = value;
            if (CanvasGroup) CanvasGroup.blocksRaycasts = value;
        }

        /// <summary>
        /// A docked block stores the side toward the empty space and its pixel size along the
        /// group's axis. A free block stores its position and GetSaveSize.
        /// </summary>
        public IndividualLayoutSetting GetIndividualLayoutSetting() {
            var setting = new IndividualLayoutSetting {
                IsDocked = IsDocked
            };

            if (IsDocked) {
                setting.EmptySpaceAlignment = GetMapUiBlockDirection();

                switch (DockParent.ContentAlignment) {
                    case AlignmentAxis.Horizontal:
                        setting.DockedSize = Width;
                        break;

                    case AlignmentAxis.Vertical:
                        setting.DockedSize = Height;
                        break;
                }
            } else setting.FreeMovingSetting = new UiFreeMovingRef.Settings {
                Position = RectTr.position,
                Size = GetSaveSize()
            };

            return setting;
        }

        protected virtual Vector2 GetSaveSize() {
            return new Vector2(Width, Height);
        }

        /// <summary>
        /// Restores a docked block next to the empty space on the side opposite to the stored one,
        /// then re-applies the stored pixel size along that side.
        /// </summary>
        public void TrySetIndividualDockSetting(IndividualLayoutSetting setting) {
            if (setting == null) return;
            if (setting.IsDocked) {
                var aligment = setting.EmptySpaceAlignment.Opposite();
                DockAt(UiEmptySpace, aligment);
                SetLinearSize(aligment, setting.DockedSize, true);
            }

            else SetFreeMovingSetting(setting.FreeMovingSetting);
        }

        public void ClearAllNeighbours() {
            _neighbourBlocks[Alignment.Top] = null;
            _neighbourBlocks[Alignment.Bottom] = null;
            _neighbourBlocks[Alignment.Left] = null;
            _neighbourBlocks[Alignment.Right] = null;
        }


        /// <summary>
        /// Marking IsDestroying first stops hover handling. OnDestroying then lets subscribers
        /// detach, including the pointer-down handler added in InitSaveSizeOnClick.
        /// </summary>
        [UsedImplicitly]
        private void OnDestroy() {
            Debug.Log("OnDestroy(): " + name);

            IsDestroying = true;
            OnResized = null;
            OnDestroying?.Invoke();
        }
        
        #region RectTr convenience

        /// <summary>
        /// Re-attaches to the current parent, which resets localScale to one.
        /// </summary>
        public void SetParent() {
            SetParent(RectTr.parent.RectTr());
            RectTr.localScale = Vector3.one;
        }

        /// <summary>
        /// Every reparent forces localScale back to one.
        /// </summary>
        public void SetParent(RectTransform parent) {
            RectTr.SetParent(parent);
            RectTr.localScale = Vector3.one;
        }

        public static implicit operator RectTransform(UiBlock v) => v.RectTr;
        public RectTransform ResetOffset() => RectTr.ResetOffset();
        public RectTransform Stretch() => RectTr.Stretch();

        public RectTransformState GetRectTransformState() => RectTr.GetRectTransformState();

        /// <summary>
        /// Applying the state is followed by a re-attach to the resulting parent, which leaves
        /// localScale at one.
        /// </summary>
        public void SetRectTransformState(RectTransformState state)
        {
            RectTr.SetRectTransformState(state);
            SetParent();
        }
        #endregion
    }
}
