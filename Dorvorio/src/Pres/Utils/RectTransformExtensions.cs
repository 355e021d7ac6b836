/*
 * Extension methods for Unity UI RectTransforms cover four jobs: sibling and bounds queries with
 * pointer hit tests, setters for anchors, offsets, pivot and size, size arithmetic for layout
 * groups, and builders that attach canvases, borders, scroll views, tooltips and layout elements.
 * Most setters return the transform they changed, so calls can be chained. The anchor and offset
 * setters all end in SetAnchors(min, max) or SetOffset(offsetMin, offsetMax), so those two define
 * the behaviour of the rest. Bounds helpers read world corners; the canvas-scaled variants divide
 * them by MainCanvas.CanvasScale. KeepInBounds relies on SetPivot to move the pivot to the
 * lower-left corner without moving the rect before it clamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using PrimitiveUI;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Dorvorio.Pres.Utils
{
    
    public static class RectTransformExtensions
    {
        #region RectTransform Accessors
        /// <summary>
        /// A transform without a parent counts as neither first nor last child, even though root
        /// objects also have sibling indices.
        /// </summary>
        public static bool IsFirstChild(this RectTransform rectTr)
        {
            return rectTr.parent != null && rectTr.GetSiblingIndex() == 0;
        }

        public static bool IsLastChild(this RectTransform rectTr)
        {
            var parent = rectTr.parent;
            return parent != null && rectTr.GetSiblingIndex() == parent.childCount - 1;
        }

        /// <summary>
        /// Size is the local rect size multiplied by lossyScale, while x and y add position and
        /// anchoredPosition; y is flipped against Screen.height so it counts down from the top of
        /// the screen. Example: Screen.height 1080, position.y 800, anchoredPosition.y 20 gives y =
        /// 260.
        /// </summary>
        public static Rect GetScreenSpaceBounds(this RectTransform transform)
        {
            var scrSpaceSz = Vector2.Scale(transform.rect.size, transform.lossyScale);
            var xPos = transform.position.x + transform.anchoredPosition.x;
            var yPos = Screen.height - transform.position.y - transform.anchoredPosition.y;

            return new Rect(xPos, yPos, scrSpaceSz.x, scrSpaceSz.y);
        }
        
        /// <summary>
        /// GetWorldCorners fills the array bottom-left, top-left, top-right, bottom-right, so index
        /// 0 is the lower-left corner; z is dropped by the conversion to Vector2.
        /// </summary>
        public static Vector2 GetLowerLeft(this RectTransform rectTr)
        {
            var v = new Vector3[4];
            rectTr.GetWorldCorners(v);
            return v[0];
        }
        
        /// <summary>
        /// Returns the offset of the given position from the lower-left world corner, with no
        /// division by scale. Example: lower-left (100, 50) and screen position (130, 70) give (30,
        /// 20).
        /// </summary>
        public static Vector2 GetLocalPosition(this RectTransform rt, Vector3 screenPosition)
        {
            var lowerLeft = rt.GetLowerLeft();
          
            var visibleX = screenPosition.x - lowerLeft.x;
            var visibleY = screenPosition.y - lowerLeft.y;

            return new Vector2(visibleX, visibleY);
        }

        /// <summary>
        /// Shared by every IsInPointerHoverStack call and cleared at the start of each one, so it
        /// never allocates a new list; its contents describe only the most recent raycast.
        /// </summary>
        static readonly List<RaycastResult> _raycastResultsCache = new List<RaycastResult>();
        
        /// <summary>
        /// Classifies a position against 10-unit bands along each edge. The left and right checks
        /// at the end run last, so whenever the position is in a side band, including a corner, the
        /// result is Left or Right, and Right wins when both bands overlap on a narrow rect.
        /// Example: size 200x100 and local position (100, 95) give Top; (5, 95) gives Left.
        /// </summary>
        public static Alignment GetDockingHoverArea(this RectTransform rt, Vector3 screenPosition)
        {
            var visiblePosition = rt.GetLocalPosition(screenPosition);
            // The rect size is in the transform's own units, so it is multiplied by the canvas
            // scale to match the world-corner offset returned by GetLocalPosition.
            var widthHeight = rt.rect.size * MainCanvas.CanvasScale; // widthAdjust and CanvasScale for view position

            // Each flag is true within 10 units of its edge; these comparisons are strict, unlike
            // the inclusive ones in the canvas-scaled variant.
            var hasTopOrDown = visiblePosition.y > widthHeight.y - 10;
            var hasBottomOrUp = visiblePosition.y < 10f;
            var hasLeft = visiblePosition.x < 10f;
            var hasRight = visiblePosition.x > widthHeight.x - 10;

            var availableArea = Alignment.None;
            if (hasTopOrDown)
            {
                availableArea = Alignment.Top;
                if (hasLeft)
                    availableArea = Mathf.Min(visiblePosition.x, Mathf.Abs(visiblePosition.y - widthHeight.x)) == visiblePosition.x ? Alignment.Left : Alignment.Top;

                if (hasRight)
                    availableArea = Mathf.Min(Mathf.Abs(visiblePosition.x - widthHeight.x), Mathf.Abs(visiblePosition.y - widthHeight.y)) == Mathf.Abs(visiblePosition.x - widthHeight.x) ? Alignment.Right : Alignment.Top;
            }

            if (hasBottomOrUp)
            {
                availableArea = Alignment.Bottom;
                
                if (hasLeft)
                    availableArea = Mathf.Min(visiblePosition.x, visiblePosition.y) == visiblePosition.x ? Alignment.Left : Alignment.Bottom;

                if (hasRight)
                    availableArea = Mathf.Min(Mathf.Abs(visiblePosition.x - widthHeight.x), visiblePosition.y) == Mathf.Abs(visiblePosition.x - widthHeight.x) ? Alignment.Right : Alignment.Bottom;
            }

            if(hasLeft)
                availableArea = Alignment.Left;

            if(hasRight)
                availableArea = Alignment.Right;
                
            return availableArea;
        }
        
        /// <summary>
        /// The bounds are divided by MainCanvas.CanvasScale, so screenPosition must already be in
        /// those scaled units. Checks run in a fixed priority of Top, Bottom, Left, Right with
        /// inclusive 10-unit bands, so corners resolve to Top or Bottom, the opposite of
        /// GetDockingHoverArea. Example: bounds 200x100 and local position (5, 95) give Top.
        /// </summary>
        public static Alignment GetDockingHoverAreaCanvasScaled(this RectTransform rt, Vector2 screenPosition)
        {
            var rectBounds = rt.GetRectBoundsCanvasScaled();
            var visiblePosition = screenPosition - rectBounds.LeftBottom; //make it local position
            var widthHeight = rectBounds.RightTop - rectBounds.LeftBottom;
            bool hasTopOrDown = visiblePosition.y >= widthHeight.y - 10;
            bool hasBottomOrUp = visiblePosition.y <= 10;
            bool hasLeft = visiblePosition.x <= 10;
            bool hasRight = visiblePosition.x >= widthHeight.x - 10;

            if (hasTopOrDown) return Alignment.Top;
            if (hasBottomOrUp) return Alignment.Bottom;
            if (hasLeft) return Alignment.Left;
            if (hasRight) return Alignment.Right;

            return Alignment.None;
        }
        
        public static bool IsInPointerHoverStack(this RectTransform rectTr) => IsInPointerHoverStack(rectTr.gameObject);

        /// <summary>
        /// Raycasts at the mouse position through EventSystem.current, which must exist, and
        /// returns true if the object is among any of the hits, not only the topmost one.
        /// </summary>
        public static bool IsInPointerHoverStack(this GameObject go)
        {
            var cursorCoords = new PointerEventData(EventSystem.current) { position = UnityEngine.Input.mousePosition };
            
            _raycastResultsCache.Clear();
            EventSystem.current.RaycastAll(cursorCoords, _raycastResultsCache);

            return _raycastResultsCache.Select(r => r.gameObject).Contains(go);
        }

        public static bool IntersectsPointer(this RectTransform rectTr) => rectTr.Intersects(UnityEngine.Input.mousePosition);

        /// <summary>
        /// Compares the screen position directly against world-corner bounds, so both must be in
        /// the same space; all four edges are inclusive.
        /// </summary>
        public static bool Intersects(this RectTransform rectTr, Vector2 screenPos)
        {
            var bounds = rectTr.GetRectBounds();
            return screenPos.x >= bounds.Left && screenPos.x <= bounds.Right && screenPos.y >= bounds.Bottom && screenPos.y <= bounds.Top;
        }
        
        /// <summary>
        /// The margin widens each side by the same amount, and a negative margin shrinks the hit
        /// area. Example: bounds x 100..200 with margin 5 accept x from 95 to 205.
        /// </summary>
        public static bool IntersectsWithMargin(this RectTransform rectTr, Vector2 screenPos, float margin)
        {
            var bounds = rectTr.GetRectBounds();
            return screenPos.x >= bounds.Left - margin && screenPos.x <= bounds.Right + margin && screenPos.y >= bounds.Bottom - margin && screenPos.y <= bounds.Top + margin;
        }

        #endregion
        #region Anchor - OffsetMin - OffsetMax

        /// <summary>
        /// Sets the anchor value of the given side and optionally resets the offset
        /// </summary>
        public static RectTransform SetSingleAnchor(this RectTransform rectTr, Alignment onSide, float anchorValue, bool resetOffset = true)
        {
            // Top and Right move anchorMax, Bottom and Left move anchorMin, and each changes only
            // one component. None changes no anchor, but resetOffset still zeroes the offsets.
            switch (onSide)
            {
                case Alignment.Top:
                    rectTr.SetAnchorMaxY(anchorValue);
                    break;
                case Alignment.Bottom:
                    rectTr.SetAnchorMinY(anchorValue);
                    break;
                case Alignment.Left:
                    rectTr.SetAnchorMinX(anchorValue);
                    break;
                case Alignment.Right:
                    rectTr.SetAnchorMaxX(anchorValue);
                    break;
                case Alignment.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(onSide), onSide, null);
            }
            // Zeroed offsets put the rect's edges exactly on its anchors, so after this call the
            // changed side follows the new anchor value.
            if(resetOffset)
                rectTr.ResetOffset();
            return rectTr;
        }
        
        /// <summary>
        /// None collapses both anchors to the centre point; each side case anchors a zero-thickness
        /// line along that edge, for example Top spans (0,1) to (1,1). Pivot, offsets and size are
        /// left as they were.
        /// </summary>
        public static RectTransform ApplyAnchoredAlignment(this RectTransform rectTr, Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.None:
                    return rectTr.SetAnchors(.5f * Vector2.one);
                case Alignment.Top:
                    return rectTr.SetAnchors(Vector2.up, Vector2.one);
                case Alignment.Bottom:
                    return rectTr.SetAnchors(Vector2.zero, Vector2.right);
                case Alignment.Left:
                    return rectTr.SetAnchors(Vector2.zero, Vector2.up);
                case Alignment.Right:
                    return rectTr.SetAnchors(Vector2.right, Vector2.one);
                default:
                    throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }
        }
        
        public static RectTransform SetAnchors(this RectTransform rectTr, RectTransform copyRectTr)
        {
            return rectTr.SetAnchors(copyRectTr.anchorMin, copyRectTr.anchorMax);
        }

        /// <summary>
        /// Collapses both anchors to a single point; with setPivot the pivot takes the same
        /// normalized value, so the rect sits on its anchor point.
        /// </summary>
        public static RectTransform SetAnchors(this RectTransform rectTr, Vector2 anchor, bool setPivot = false)
        {
            if(setPivot)
                rectTr.pivot = anchor;
            return rectTr.SetAnchors(anchor, anchor);
        }

        public static RectTransform SetAnchors(this RectTransform rectTr, Vector2 min, Vector2 max)
        {
            rectTr.anchorMin = min;
            rectTr.anchorMax = max;
            return rectTr;
        }

        /// <summary>
        /// This setter and the three that follow replace one component of an anchor and keep the
        /// other, so they can be chained to move a single edge.
        /// </summary>
        public static RectTransform SetAnchorMinX(this RectTransform rectTransform, float x)
        {
            rectTransform.anchorMin = new Vector2(x, rectTransform.anchorMin.y);
            return rectTransform;
        }

        public static RectTransform SetAnchorMinY(this RectTransform rectTransform, float y)
        {
            rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, y);
            return rectTransform;
        }

        public static RectTransform SetAnchorMaxX(this RectTransform rectTransform, float x)
        {
            rectTransform.anchorMax = new Vector2(x, rectTransform.anchorMax.y);
            return rectTransform;
        }
        
        public static RectTransform SetAnchorMaxY(this RectTransform rectTransform, float y)
        {
            rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, y);
            return rectTransform;
        }

        
        /// <summary>
        /// Zero offsets make the rect fill exactly the area between its anchors.
        /// </summary>
        public static RectTransform ResetOffset(this RectTransform rectTransform)
        {
            return rectTransform.SetOffset(Vector2.zero);
        }
        
        public static RectTransform SetOffset(this RectTransform rectTransform, RectTransform copyRectTr)
        {
            rectTransform.offsetMin = copyRectTr.offsetMin;
            rectTransform.offsetMax = copyRectTr.offsetMax;
            return rectTransform;
        }
        
        /// <summary>
        /// A scalar insets all four sides equally. Example: 5 gives offsetMin (5, 5) and offsetMax
        /// (-5, -5).
        /// </summary>
        public static RectTransform SetOffset(this RectTransform rectTransform, float offset)
        {
            return rectTransform.SetOffset(Vector2.one * offset);
        }
        
        /// <summary>
        /// offsetMax is the negation of offsetMin, so positive values shrink the rect inward
        /// symmetrically on both axes.
        /// </summary>
        public static RectTransform SetOffset(this RectTransform rectTransform, Vector2 offset)
        {
            return rectTransform.SetOffset(offset, -offset);
        }

        /// <summary>
        /// Left and bottom go into offsetMin as they are, while right and top are negated into
        /// offsetMax, so positive margins always inset. Example: left 4, bottom 3, right 2, top 1
        /// give offsetMin (4, 3) and offsetMax (-2, -1).
        /// </summary>
        public static RectTransform SetOffset(this RectTransform rectTransform, RectOffset margin)
        {
            return rectTransform.SetOffset(new Vector2(margin.left, margin.bottom), new Vector2(-margin.right, -margin.top));
        }
        
        /// <summary>
        /// Every offset overload ends here; Unity derives anchoredPosition and sizeDelta from the
        /// two offsets.
        /// </summary>
        public static RectTransform SetOffset(this RectTransform rectTransform, Vector2 offsetMin, Vector2 offsetMax)
        {
            rectTransform.offsetMin = offsetMin;
            rectTransform.offsetMax = offsetMax;
            return rectTransform;
        }
        
        /// <summary>
        /// These four setters replace one offset component and keep the other, the same way the
        /// anchor setters do.
        /// </summary>
        public static RectTransform SetOffsetMinX(this RectTransform rectTransform, float x)
        {
            rectTransform.offsetMin = new Vector2(x, rectTransform.offsetMin.y);
            return rectTransform;
        }

        public static RectTransform SetOffsetMinY(this RectTransform rectTransform, float y)
        {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, y);
            return rectTransform;
        }

        public static RectTransform SetOffsetMaxX(this RectTransform rectTransform, float x)
        {
            rectTransform.offsetMax = new Vector2(x, rectTransform.offsetMax.y);
            return rectTransform;
        }
        
        public static RectTransform SetOffsetMaxY(this RectTransform rectTransform, float y)
        {
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, y);
            return rectTransform;
        }
        
        /// <summary>
        /// Unity's boolean conversion returns null for both a null reference and a destroyed
        /// transform, so chained calls after it need their own null check.
        /// </summary>
        public static RectTransform Stretch(this RectTransform rectTr)
        {
            if (!rectTr) 
                return null;
            rectTr.anchorMin = Vector2.zero;
            rectTr.anchorMax = Vector2.one;
            rectTr.ResetOffset();
            return rectTr;
        }

        /// <summary>
        /// sizeDelta is captured before the anchors change. Afterwards the thickness across the
        /// docked edge is kept and the stretched axis is zeroed, so the strip spans its parent
        /// exactly. Example: sizeDelta (50, 30) with Top becomes (0, 30), a full-width strip 30
        /// high. None throws here, unlike in ApplyAnchoredAlignment.
        /// </summary>
        public static RectTransform SetAnchorAlignment(this RectTransform rectTr, Alignment alignment, bool setPivot = true, bool resetOffSet = true)
        {
            var size = rectTr.sizeDelta;
            switch (alignment)
            {
                case Alignment.Top:
                    if(setPivot)
                        rectTr.pivot = new Vector2(.5f, 1f);
                    rectTr.SetAnchors(Vector2.up, Vector2.one);

                    rectTr.sizeDelta = Vector2.up * size.y;
                    break;
                case Alignment.Bottom:
                    if(setPivot)
                        rectTr.pivot = new Vector2(.5f, 0f);
                    rectTr.SetAnchors(Vector2.zero, Vector2.right);

                    rectTr.sizeDelta = Vector2.up * size.y;
                    break;
                case Alignment.Left:
                    if(setPivot)
                        rectTr.pivot = new Vector2(0f, .5f);
                    rectTr.SetAnchors(Vector2.zero, Vector2.up);
                    rectTr.sizeDelta = Vector2.right * size.x;
                    break;
                case Alignment.Right:
                    if(setPivot)
                        rectTr.pivot = new Vector2(1f, .5f);
                    rectTr.SetAnchors(Vector2.right, Vector2.one);
                    rectTr.sizeDelta = Vector2.right * size.x;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }

            // Despite the parameter name, this zeroes anchoredPosition, not the offsets, so the
            // strip sits flush against its docked edge.
            if(resetOffSet)
                rectTr.anchoredPosition = Vector2.zero;
            return rectTr;
        }
        
        /// <summary>
        /// Immediately moves the pivot while maintaining the position
        /// </summary>
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivotPosition)
        {
            // Shifting localPosition by the pivot change times the rect size cancels the move the
            // new pivot would cause. Example: a 100x50 rect moving its pivot from (0.5, 0.5) to
            // (0, 0) has delta (0.5, 0.5), so localPosition drops by (50, 25) and the corners stay
            // where they were.
            var rect = rectTransform.rect.size;
            var deltaPivot = rectTransform.pivot - pivotPosition;

            rectTransform.pivot = pivotPosition;
            rectTransform.localPosition -= new Vector3(deltaPivot.x * rect.x, deltaPivot.y * rect.y);
        }

        /// <summary>
        /// The allowed area is the world-corner bounds of another RectTransform.
        /// </summary>
        public static bool KeepInBounds(this RectTransform rectTransform, RectTransform boundsRectTransform, bool keepPivot = false, float padding = 0f)
        {
            return rectTransform.KeepInBounds(boundsRectTransform.GetRectBounds(), keepPivot, padding);
        }

        /// <summary>
        /// keepPivot is false here, so the transform's pivot stays at (0, 0) after the call.
        /// </summary>
        public static bool KeepInBounds(this RectTransform rectTransform, RectBounds bounds, float padding = 0f)
        {
            return rectTransform.KeepInBounds(bounds, keepPivot: false, padding);
        }
        
        public static bool KeepInBounds(this RectTransform rectTransform, RectBounds bounds, bool keepPivot, float padding = 0f)
        {
            //position changes with pivot, so for the calculation we set the pivot to bottom left
            var rectBounds = rectTransform.GetRectBounds();
            // The original pivot is saved before SetPivot overwrites it, so it can be restored at
            // the end.
            var origPivot = rectTransform.pivot;
            rectTransform.SetPivot(Vector2.zero);

            var left   = bounds.Left   + padding;
            var bottom = bounds.Bottom + padding;
            
            // With the pivot at the lower-left corner, position is that corner, so its upper limit
            // is the far edge minus the rect's size. Example: bounds x 0..800, width 200, padding
            // 10 clamp x to 10..590.
            var right  = bounds.Right  - rectBounds.Width  - padding;
            var top    = bounds.Top    - rectBounds.Height - padding;
            
            var xClamp = Mathf.Clamp(rectTransform.position.x, left  , right);
            var yClamp = Mathf.Clamp(rectTransform.position.y, bottom, top  );

            // The comparison is exact, so any clamp that changes the position, however slightly,
            // counts as moved.
            var moved = new Vector2(xClamp,yClamp) != rectTransform.position.ToVector2xy();
            if (moved)
            {
                // Assigning a Vector2 to position sets world z to 0.
                rectTransform.position = new Vector2(xClamp, yClamp);
            }
            
            //set back to original pivot if requested, even if not moved
            if(keepPivot)
                rectTransform.SetPivot(origPivot);
            // The result reports only whether clamping moved the rect; restoring the pivot does
            // not affect it.
            return moved;
        }

        /// <summary>
        /// Uses world corners 0 (bottom-left) and 2 (top-right) as the two extremes of the bounds.
        /// </summary>
        public static RectBounds GetRectBounds(this RectTransform rectTr)
        {
            var v = new Vector3[4];
            rectTr.GetWorldCorners(v);
            Vector2 bottom = v[0], top = v[2];

            var rectBounds = new RectBounds(bottom, top);
            return rectBounds;
        }

        public static RectBounds GetRectBoundsCanvasScaled(this RectTransform rectTr)
        {
            var v = new Vector3[4];
            rectTr.GetWorldCorners(v);
            Vector2 bottom = v[0], top = v[2];

            // Dividing by the canvas scale turns the world corners into the same units as the
            // canvas-scaled docking test.
            var rectBounds = new RectBounds(bottom / MainCanvas.CanvasScale, top / MainCanvas.CanvasScale); 
            return rectBounds;
        }
        
        #endregion
        #region RectTransform Size Accessors
        /// <summary>
        /// With anchors that do not span the parent horizontally, sizeDelta.x is taken as the
        /// width. Otherwise the width is derived from the parent's width, which recurses upward
        /// until an ancestor is not stretched; every stretched level needs a RectTransform parent.
        /// Example: parent width 400 at scale 1 with offsetMin.x 10 and offsetMax.x -10 gives 380.
        /// </summary>
        public static float Width(this RectTransform rectTr)
        {
            if (!(rectTr.anchorMin.x <= 0f && rectTr.anchorMax.x >= 1f))
                return rectTr.sizeDelta.x;

            var parentTr = rectTr.parent.RectTr();
            return (parentTr.Width() - rectTr.offsetMin.x + rectTr.offsetMax.x) / parentTr.localScale.x;
        }

        /// <summary>
        /// The same anchor-span rule as Width, applied to the y axis.
        /// </summary>
        public static float Height(this RectTransform rectTr)
        {
            if (!(rectTr.anchorMin.y <= 0f && rectTr.anchorMax.y >= 1f))
                return rectTr.sizeDelta.y;

            var parentTr = rectTr.parent.RectTr();
            return (parentTr.Height() - rectTr.offsetMin.y + rectTr.offsetMax.y) / parentTr.localScale.x;
        }

        public static Vector2 Size(this RectTransform rectTr) => new Vector2(rectTr.Width(), rectTr.Height());

        /// <summary>
        /// Sets the width the same way you would inspector-edit width value
        /// </summary>
        public static void SetDeltaWidth(this RectTransform rectTr, float width)
        {
            // Only sizeDelta.x changes; for anchors that span an area, this value is added to the
            // anchor span rather than being the full width.
            rectTr.sizeDelta = new Vector2(width, rectTr.sizeDelta.y);
        }

        /// <summary>
        /// Sets the height the same way you would inspector-edit height value
        /// </summary>
        public static void SetDeltaHeight(this RectTransform rectTr, float height)
        {
            rectTr.sizeDelta = new Vector2(rectTr.sizeDelta.x, height);
        }
        #endregion

        #region Layouting
        /// <summary>
        /// Returns the sum of both paddings on the chosen axis; any other axis value throws.
        /// </summary>
        public static float GetPadding(this LayoutGroup layout, AlignmentAxis alignment)
        {
            switch (alignment)
            {
                case AlignmentAxis.Horizontal:
                    return layout.padding.left + layout.padding.right;
                case AlignmentAxis.Vertical:
                    return layout.padding.top + layout.padding.bottom;
                default:
                    throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }
        }
        
        /// <summary>
        /// When no item size is given, every item is assumed to be 16 units tall.
        /// </summary>
        public static float CalculateLayoutHeight(this VerticalLayoutGroup layout, int itemCount, float itemSize = 16f)
        {
            return CalculateLayoutSize(layout.GetPadding(AlignmentAxis.Vertical), layout.spacing, itemCount, itemSize);
        }
        
        /// <summary>
        /// This overload is a plain static method rather than an extension, so it is called with
        /// the layout as its first argument.
        /// </summary>
        public static float CalculateLayoutWidth(HorizontalLayoutGroup layout, int itemCount, float itemSize)
        {
            return CalculateLayoutSize(layout.GetPadding(AlignmentAxis.Horizontal), layout.spacing, itemCount, itemSize);
        }
        
        /// <summary>
        /// FixedColumnCount gives the width of one full row of constraintCount cells, and
        /// FixedRowCount gives the height of one full column; Flexible throws
        /// NotSupportedException.
        /// </summary>
        public static float CalculateLayoutSize(GridLayoutGroup layout)
        {
            switch (layout.constraint)
            {
                case GridLayoutGroup.Constraint.Flexible: 
                    throw new NotSupportedException();
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    return CalculateLayoutSize(layout.GetPadding(AlignmentAxis.Horizontal), layout.spacing.x, layout.constraintCount, layout.cellSize.x);
                case GridLayoutGroup.Constraint.FixedRowCount:  
                    return CalculateLayoutSize(layout.GetPadding(AlignmentAxis.Vertical), layout.spacing.y, layout.constraintCount, layout.cellSize.y);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Spacing appears only between items. Example: margin 10, spacing 4 and three items of 16
        /// give 10 + 2*4 + 48 = 66. Zero items give just the margin.
        /// </summary>
        public static float CalculateLayoutSize(float margin, float spacing, int itemCount, float itemSize)
        {
            var spaceCount = Mathf.Max(0, itemCount - 1);
            var layoutSize = margin + (spaceCount * spacing) + (itemCount * itemSize);
            return layoutSize;
        }
        
        /// <summary>
        /// Takes the same approach with per-item sizes; an empty array gives just the margin.
        /// </summary>
        public static float CalculateLayoutSize(float margin, float spacing, params float[] itemSizes)
        {
            var spaceCount = Mathf.Max(0, itemSizes.Length - 1);
            var layoutSize = margin + (spaceCount * spacing) + itemSizes.Sum();
            return layoutSize;
        }
        
        /// <summary>
        /// Walks the direct children and adds padding, the children's heights and spacing between
        /// them. Each child must be a RectTransform, or the foreach cast throws. Example: padding
        /// 5+5, spacing 2 and active children 20 and 30 high give 10 + 50 + 2 = 62.
        /// </summary>
        public static float CalculateHeight(this VerticalLayoutGroup layout)
        {
            // Initial spacing from the layout group.
            float spacing = layout ? layout.spacing : 0;

            // Start with outer padding.
            float height = layout ? layout.padding.top + layout.padding.bottom : 0;

            // Cache the flag that determines whether children are being controlled.
            bool controlChildHeight = !layout.childControlHeight;

            // We'll count the number of active children.
            int activeChildCount = 0;

            // Iterate over each active child.
            foreach (RectTransform child in layout.transform)
            {
                // activeSelf skips only children that are themselves inactive; a child under an
                // inactive parent is not checked here.
                if (!child.gameObject.activeSelf)
                    continue;

                // If the child itself has a VerticalLayoutGroup that is enabled.
                VerticalLayoutGroup childLayout = child.GetComponent<VerticalLayoutGroup>();
                // A disabled nested VerticalLayoutGroup is ignored, so that child falls back to
                // its own sizeDelta.y.
                if (childLayout != null && !childLayout.enabled)
                {
                    childLayout = null;
                }

                // Default is using the child's sizeDelta.
                float childHeight = childLayout ? CalculateHeight(childLayout) : child.sizeDelta.y;

                // Try to get a LayoutElement from the child.
                LayoutElement childLayoutElement = child.GetComponent<LayoutElement>();
                // A preferredHeight below zero means no preferred height is set, so such an
                // element is discarded along with ignored or disabled ones.
                if (childLayoutElement)
                {
                    // If the element is marked to ignore the layout or is disabled, fall back.
                    if (childLayoutElement.ignoreLayout || !childLayoutElement.enabled ||
                        childLayoutElement.preferredHeight < 0)
                    {
                        childLayoutElement = null;
                    }
                }

                // Add the child height to the total: if we're controlling size then using
                // the child's sizeDelta, otherwise using its layout preferred height.
                height += controlChildHeight ? childHeight : (childLayoutElement is null ? childHeight : childLayoutElement.preferredHeight);

                // A child counts toward spacing whenever it is active, including when its
                // LayoutElement was discarded above.
                ++activeChildCount;
            }

            // Adjust for spacing between children: if there are n children, add (n - 1) spacings.
            activeChildCount = Mathf.Max(0, activeChildCount - 1);
            height += spacing * activeChildCount;

            return height;
        }
        #endregion
        #region Misc
        public static RectTransform AddChildCanvas(this RectTransform parent, string name, bool addGraphicRaycaster = true)
        {
            // The new child is stretched to fill the parent before the Canvas is added; the
            // GraphicRaycaster lets graphics under the nested canvas receive pointer raycasts.
            var child = UiSetupProvider.NewRectTransformObject(name, parent);
            child.Stretch();
            
            child.gameObject.AddComponent<Canvas>();
            if(addGraphicRaycaster)
                child.gameObject.AddComponent<GraphicRaycaster>();

            return child;
        }
        
        public static Image AddBorder(this RectTransform rectTr, Alignment alignment, float thickness = 1, bool addIgnoreLayout = false)
        {
            // raycastTarget is false so the border never intercepts pointer events meant for the
            // content beneath it.
            var border = UiSetupProvider.NewImageObject("Border_" + alignment, rectTr);
            border.raycastTarget = false;

            // ApplyAnchoredAlignment puts the anchors on the chosen edge, and ResetOffset gives
            // zero size across it; the switch below then sets the thickness. With None, the switch
            // matches no case, so the border stays at zero size on the centre anchor.
            border.rectTransform.ApplyAnchoredAlignment(alignment).ResetOffset();
            
            switch (alignment)
            {
                case Alignment.Top:  
                case Alignment.Bottom:  
                    border.rectTransform.sizeDelta  = Vector2.up    * thickness;
                    break;
                case Alignment.Left: 
                case Alignment.Right:
                    border.rectTransform.sizeDelta  = Vector2.right * thickness;
                    break;
            }
            
            // ignoreLayout stops a parent layout group from positioning or sizing the border.
            if (addIgnoreLayout)
                border.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            
            return border;
        }
        
        /// <summary>
        /// Each line's endpoints are corners of the unit square, so each one runs along one edge of
        /// the stretched drawing surface. A side whose width is zero or negative is not drawn.
        /// </summary>
        public static RectTransform DrawBorder(this RectTransform rectTr, Color color, float topWidth, float bottomWidth, float leftWidth = 0f, float rightWidth = 0f)
        {
            var borderObject = rectTr.GetPrimitiveCanvas();
            borderObject.raycastTarget = false;
            borderObject.rectTransform.Stretch();

            if (topWidth > 0)
                borderObject.DrawLine(Vector2.up, Vector2.one, new StrokeStyle(color, topWidth));
            
            if (bottomWidth > 0)
                borderObject.DrawLine(Vector2.right, Vector2.zero, new StrokeStyle(color, bottomWidth));

            if (leftWidth > 0)
                borderObject.DrawLine(Vector2.zero, Vector2.up, new StrokeStyle(color, leftWidth));
            
            if (rightWidth > 0)
                borderObject.DrawLine(Vector2.one, Vector2.right, new StrokeStyle(color, rightWidth));
                
            return borderObject.rectTransform;
        }

        public static RectTransform DrawBottomBorder(this RectTransform rectTr, Color color, float thickness, float yPosOffset, float sideOffset = 0)
        {
            
            var borderObject = rectTr.GetPrimitiveCanvas();


            // ignoreLayout keeps parent layout groups from treating the drawing surface as a
            // laid-out child.
            borderObject.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            
            borderObject.raycastTarget = false;
            borderObject.rectTransform.Stretch();

            // yPosOffset sets the line's height in the same unit coordinates, and sideOffset
            // extends it past both sides. Example: sideOffset 0.1 draws from x -0.1 to 1.1.
            if (thickness > 0)
                    borderObject.DrawLine(new Vector2(-sideOffset, yPosOffset), new Vector2(1+sideOffset, yPosOffset), new StrokeStyle(color, thickness));
    
                
            return borderObject.rectTransform;
        }


        public static ContentSizeFitter SetContentSizeFitter(this RectTransform rectTr, ContentSizeFitter.FitMode horizontal, ContentSizeFitter.FitMode vertical)
        {
            // Both fit modes are set on the fitter obtained through EnsureComponent.
            var fitter = rectTr.EnsureComponent<ContentSizeFitter>();
            fitter.horizontalFit = horizontal;
            fitter.verticalFit = vertical;
            return fitter;
        }

        public static ScrollRect AddScrollRect(this RectTransform rectTr)
        {
            // The scroll view is created under the rect's current parent, or with no parent when
            // the rect is a root, and is named after the rect.
            var block = UiSetupProvider.NewScrollViewObject(rectTr.name+"ScrollRect", rectTr.parent ? rectTr.parent.RectTr() : null);
            // Moving the rect into the scroll view's content makes it the scrolled area; SetParent
            // keeps its world position by default.
            rectTr.SetParent(block.content);
            return block;
        }

        #endregion

        public static RectTransform SetLayoutElement(this RectTransform rectTransform, float? minWidth = null, float? minHeight = null, float? preferredWidth = null, float? preferredHeight = null, float? flexibleWidth = null, float? flexibleHeight = null, int? layoutPriority = null)
        {
            // Only arguments that have a value are written, so omitted ones keep whatever the
            // LayoutElement already held.
            var le = rectTransform.EnsureComponent<LayoutElement>();
            if (minWidth.HasValue) le.minWidth = minWidth.Value;
            if (minHeight.HasValue) le.minHeight = minHeight.Value;
            if (preferredWidth.HasValue) le.preferredWidth = preferredWidth.Value;
            if (preferredHeight.HasValue) le.preferredHeight = preferredHeight.Value;
            if (flexibleWidth.HasValue) le.flexibleWidth = flexibleWidth.Value;
            if (flexibleHeight.HasValue) le.flexibleHeight = flexibleHeight.Value;
            if (layoutPriority.HasValue) le.layoutPriority = layoutPriority.Value;
            return rectTransform;
        }
        
        public static void SetTooltip(this RectTransform selectable, TooltipState tooltip)
        {  
            // The tooltip state is stored on the TooltipHoverElement obtained through
            // EnsureComponent.
            var component = selectable.EnsureComponent<TooltipHoverElement>();
            component.State = tooltip;
        }
        
        /// <summary>
        /// The GameObject and Component variants return null when there is no RectTransform; the
        /// Transform variant returns null for a plain Transform, because of the as cast.
        /// </summary>
        public static RectTransform RectTr(this GameObject gameObject) => gameObject.GetComponent<RectTransform>();
        public static RectTransform RectTr(this Component uiElement) => uiElement.gameObject.RectTr();
        public static RectTransform RectTr(this Transform transform) => transform as RectTransform;
        
        public static void DestroyChildren(this RectTransform rectTr) => ((Transform)rectTr).DestroyChildren();

        /// <summary>
        /// Object.Destroy takes effect at the end of the frame, so the loop can iterate while
        /// destroying, and the children stay in the hierarchy and childCount until then.
        /// </summary>
        public static void DestroyChildren(this Transform tr)
        {
            foreach (Transform t in tr)
            {
                Object.Destroy(t.gameObject);
            }
        }

        /// <summary>
        /// Captures the parent and every layout value needed to put the transform back later with
        /// SetRectTransformState.
        /// </summary>
        public static RectTransformState GetRectTransformState(this RectTransform rectTr)
        {
            return new RectTransformState
            {
                Parent = rectTr.parent,
                Pivot = rectTr.pivot,
                AnchorMin = rectTr.anchorMin,
                AnchorMax = rectTr.anchorMax,

                OffsetMin = rectTr.offsetMin,
                OffsetMax = rectTr.offsetMax,

                AnchoredPosition = rectTr.anchoredPosition
            };
        }
        
        public static void SetRectTransformState(this RectTransform rectTr, RectTransformState state)
        {
            // The parent is restored first because SetParent keeps the world position by default
            // and recomputes local values; writing the saved values afterwards overrides that.
            // Anchors go before offsets because offsets are relative to anchors, and
            // anchoredPosition is written last.
            rectTr.SetParent(state.Parent);
            rectTr.pivot = state.Pivot;
            rectTr.SetAnchors(state.AnchorMin, state.AnchorMax);
            rectTr.SetOffset(state.OffsetMin, state.OffsetMax);
            rectTr.anchoredPosition = state.AnchoredPosition;
        }
    }
}
