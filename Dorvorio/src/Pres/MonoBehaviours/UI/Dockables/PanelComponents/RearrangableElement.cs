/*
 * Lets a UI element be reordered among its parent's children, either by dragging it vertically or
 * through optional up and down buttons. InitRearrangable must be called first: it wires the
 * pointer events, the watchable callbacks and the theme subscription. While a drag is active,
 * Update compares the mouse height with the vertical centers of the active siblings each frame and
 * moves this element's sibling index to match. The static CurrentDragged field is shared by all
 * instances, so only one element can be dragged at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Dorvorio.Pres.Input.InputHandler;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents
{
    public class RearrangableElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private RectTransform _rectTr;
        /// <summary>
        /// Cached on first access.
        /// </summary>
        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();

        public readonly BoolWatchable IsRearranging = new(false);
        public readonly BoolWatchable IsHovered = new(false);
        public Action<int> OnRearranged;

        /// <summary>
        /// Counts every child of the parent, inactive ones included, so it is a sibling-index bound
        /// rather than a count of visible elements.
        /// </summary>
        private int ElementsCount => transform.parent.childCount;

        /// <summary>
        /// Shared by every instance; while it is set, Grab refuses to start another drag and
        /// UpdateGrabAreasVisible leaves all indicators unchanged.
        /// </summary>
        internal static RearrangableElement CurrentDragged;
        protected RectTransform DragTarget;
        protected bool AllowRearranging { get; set; } = true;

        [SerializeField] private Button _upButton, _downButton;

        protected readonly List<Graphic> GrabPopIndicators = new();
        protected readonly List<FadeableElement> GrabIndicators = new();
        private Color _popGrabColor;

        public void InitRearrangable(RectTransform dragTarget = null)
        {
            DragTarget = dragTarget ?? RectTr;

            // hover/drag events
            var trigger = DragTarget.EnsureComponent<EventTrigger>();
            // PointerDown and drag-begin both call Grab; whichever fires second returns early
            // because CurrentDragged is already set.
            trigger.SetHoverEvents(() => SetCursor(MouseSprite.ScaleVertical), () => SetCursor(MouseSprite.Idle));
            trigger.SetTriggerEvent(EventTriggerType.PointerDown, Grab);
            trigger.SetDragEvents(Grab, Drop);

            // scale area appearance
            IsHovered.OnValueChanged += UpdateGrabAreasVisible;
            IsRearranging.OnValueChanged += UpdateGrabAreasVisible;

            // grow icons on drag
            IsRearranging.OnValueChanged += PopIndicators;

            // A vertical pivot of 0.5 makes RectTr.position.y the element's vertical center, which
            // GetIndexTarget uses as the drop threshold.
            RectTr.pivot = new Vector2(RectTr.pivot.x, 0.5f);

            _upButton?.onClick.AddListener(() => TryRearrange(-1));
            _downButton?.onClick.AddListener(() => TryRearrange(1));

            // With updateSiblings false, only this element's own buttons are refreshed.
            if (_upButton || _downButton) UpdateRearrageButtons(false);

            // theme
            Action<Theme.ITheme> setThemeAction = theme => SetTheme(theme.UiStyle);
            ApplicationSettings.OnSetTheme += setThemeAction;
            // The handler is kept in a local so the same delegate can be removed when the object
            // is destroyed.
            _onDestroying += () => ApplicationSettings.OnSetTheme -= setThemeAction;

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        private void SetTheme(Theme.IUiStyle style)
        {
            // Cached here so PopIndicators always uses the current theme's icon color at half
            // alpha.
            _popGrabColor = style.IconColor.Alpha(0.5f);

            _upButton?.SetSelectableColors(SelectableStyle.Icon);
            _downButton?.SetSelectableColors(SelectableStyle.Icon);
        }

        [UsedImplicitly]
        private void Update()
        {
            if (!IsRearranging || IsNonDrag) return;

            var indexTarget = GetIndexTarget();
            var startIndex = transform.GetSiblingIndex();
            var steps = indexTarget - startIndex;
            TryRearrange(steps);
        }

        //========================================

        private void TryRearrange(int steps)
        {
            // Steps is a relative offset; the result is clamped to the first and last child, so a
            // move past either end stops at that end and a move that lands on the current index
            // does nothing.
            if (steps == 0) return;

            var startIndex = transform.GetSiblingIndex();
            var targetIndex = Mathf.Clamp(startIndex + steps, 0, ElementsCount - 1);
            if (targetIndex == startIndex) return;

            transform.SetSiblingIndex(targetIndex);

            // After a move, every sibling's buttons are refreshed, because the first and last
            // positions may now belong to other elements.
            OnRearranged?.Invoke(steps);
            UpdateRearrageButtons(true);
        }

        public void UpdateRearrageButtons(bool updateSiblings)
        {
            var startIndex = transform.GetSiblingIndex();

            if (_upButton) _upButton.interactable = startIndex != 0;
            if (_downButton) _downButton.interactable = startIndex != ElementsCount - 1;

            if (!updateSiblings) return;
            
            foreach (var sibling in GetSiblings())
            {
                // Passing false stops the refresh from cascading back through the siblings again.
                sibling.UpdateRearrageButtons(false);
            }
        }

        /// <summary>
        /// Returns the actual sibling index to move to. The index is worked out within the
        /// active-sibling list, which skips inactive children, and is then converted back through
        /// that sibling's own GetSiblingIndex.
        /// </summary>
        private int GetIndexTarget()
        {
            var posY = UnityEngine.Input.mousePosition.y;

            var siblings = GetSiblings();
            var currentIndex = Array.IndexOf(siblings, this);
            var centers = new float[siblings.Length];

            for (var i = 0; i < siblings.Length; i++)
            {
                var tr = siblings[i].RectTr;
                centers[i] = tr.position.y;
            }

            int GetIndex()
            {
                // Centers are in child order, so the first one is expected to be the highest on
                // screen; a cursor above it or below the last one selects that end.
                if (posY >= centers.First()) return 0;
                if (posY <= centers.Last()) return siblings.Length - 1;
                if (siblings.Length > 2)
                {
                    for (var i = 0; i < centers.Length; i++)
                    {
                        var center = centers[i];
                        if (posY < center && posY > centers[i + 1])
                        {
                            // Between centers i and i+1 the target is i+1 when that gap is above
                            // the dragged element and i otherwise. So the element only moves once
                            // the cursor passes another element's center. Example: four siblings
                            // with the dragged one at 2; a cursor between centers 0 and 1 gives
                            // 0+1=1, while a cursor between centers 2 and 3 gives 2 and it stays
                            // put.
                            var offset = i < currentIndex ? 1 : 0;
                            var index = i + offset;
                            return index;
                        }
                    }
                }

                // With only two active siblings, a cursor between their centers keeps the current
                // position.
                return currentIndex;
            }

            return siblings[GetIndex()].transform.GetSiblingIndex();
        }

        private RearrangableElement[] GetSiblings()
        {
            var list = new List<RearrangableElement>();
            foreach (Transform child in transform.parent)
            {
                // Only active children are returned, and this element is among them.
                if (child.gameObject.activeSelf) list.Add(child.GetComponent<RearrangableElement>());
            }

            return list.ToArray();
        }

        private void Grab()
        {
            if (!AllowRearranging || CurrentDragged) return;

            IsRearranging.Value = true;
            // Drop is also registered for the next pointer release, so a press that never turns
            // into a drag still ends the rearrange.
            InputHandler.Instance.SubscribeNextPointerRelease(Drop);
            CurrentDragged = this;
        }

        private void Drop()
        {
            // CurrentDragged is cleared before IsRearranging changes, so the callback below is not
            // blocked and hides the indicators. In Grab the order is reversed, so the indicators
            // are shown before CurrentDragged is set.
            CurrentDragged = null;
            IsRearranging.Value = false;
        }

        public void OnPointerEnter(PointerEventData eventData) => IsHovered.Value = true;

        public void OnPointerExit(PointerEventData eventData) => IsHovered.Value = false;

        //========================================

        private void UpdateGrabAreasVisible()
        {
            if (CurrentDragged) return;

            foreach (var indicator in GrabIndicators)
            {
                var visible = AllowRearranging && (IsRearranging || IsHovered);
                indicator.SetVisible(visible);
            }
        }

        /// <summary>
        /// Runs on both grab and drop: each indicator jumps to the half-alpha icon color and then
        /// fades to transparent over one second.
        /// </summary>
        private void PopIndicators()
        {
            foreach (var indicator in GrabPopIndicators)
            {
                indicator.color = _popGrabColor;
                indicator.DOFade(0f, 1f);
            }
        }

        //========================================

        private Action _onDestroying;

        [UsedImplicitly]
        private void OnDestroy() => _onDestroying?.Invoke();
    }
}
