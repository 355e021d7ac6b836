using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Base of the popups: a panel shown beside the trigger that opened it (its CurrentUser).
    /// EventTrigger triggers open it on hover (after ShowDelay) or click and close it a moment after
    /// the pointer has left both trigger and popup; ClickHandler triggers toggle it on click. Any
    /// open popup closes on a click outside itself, its user and its child popup. Automatic closing
    /// waits while CanHidePanelOverride says no; Hide and SetVisibleForced always close. A hidden
    /// popup is deactivated, so its OnDisable runs.
    /// </summary>
    public abstract class PopupPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const float HideDelay = 0.3f;
        private const float FadeDuration = 0.1f;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();

        public readonly BoolWatchable WIsVisible = new BoolWatchable();
        public bool IsVisible => WIsVisible.Value;
        public readonly BoolWatchable IsHovered = new BoolWatchable();

        public Alignment PreferredAlignment { get; set; } = Alignment.Right;

        /// <summary>
        /// Keeps the popup beside its user every frame, instead of only when it is shown.
        /// </summary>
        public bool SmartPositionOnUpdate { get; set; }

        /// <summary>
        /// Seconds the pointer must stay on a hover trigger before the popup opens.
        /// </summary>
        public float ShowDelay { get; set; }

        public GameObject CurrentUser { get; private set; }

        /// <summary>
        /// True once the user has dragged the popup away, until it is hidden.
        /// </summary>
        public bool IsDragged { get; private set; }

        /// <summary>
        /// True while a hide is pending or fading out.
        /// </summary>
        public bool HideTimerActive => _hidePending || _fadeOut != null;

        public Action OnShow;
        public Action OnHide;

        private readonly Dictionary<Component, Action> _removeTriggers = new Dictionary<Component, Action>();
        private readonly PlaceOnSideSettings _placement = new PlaceOnSideSettings();
        private PopupPanel _childPopup;
        private Component _hoveredTrigger;
        private bool _shownByHover;
        private bool _hidePending;
        private bool _baseInited;
        private Tween _fadeOut;
        private CanvasGroup _canvasGroup;

        private string Id => $"PopupPanel_{GetInstanceID()}";
        private RectTransform UserRectTr => CurrentUser ? CurrentUser.transform as RectTransform : null;

        public virtual void Init()
        {
            BaseInit();
        }

        /// <summary>
        /// Runs once: the popup starts hidden.
        /// </summary>
        protected void BaseInit()
        {
            if (_baseInited) return;
            _baseInited = true;
            _canvasGroup = gameObject.EnsureComponent<CanvasGroup>();
            gameObject.SetActive(false);
        }

        protected virtual void Awake() => BaseInit();

        public void SetTheme(IUiStyle style) => SetThemeInherited(style);

        protected abstract void SetThemeInherited(IUiStyle style);

        /// <summary>
        /// Whether an automatic close (pointer gone, click outside) may happen now. By default not
        /// while an input inside the popup is selected.
        /// </summary>
        protected virtual bool CanHidePanelOverride()
        {
            var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            return !selected || !selected.transform.IsChildOf(transform);
        }

        #region Triggers

        /// <summary>
        /// Hovering the trigger for ShowDelay, or clicking it, opens the popup beside it after
        /// onShow has run.
        /// </summary>
        public void AddTrigger(EventTrigger trigger, Action onShow = null)
        {
            RemoveTrigger(trigger);
            var enter = AddEntry(trigger, EventTriggerType.PointerEnter, () => HoverTrigger(trigger, onShow));
            var exit = AddEntry(trigger, EventTriggerType.PointerExit, () => LeaveTrigger(trigger));
            var click = AddEntry(trigger, EventTriggerType.PointerClick, () => ShowFor(trigger, onShow, true));
            _removeTriggers[trigger] = () =>
            {
                if (!trigger) return;
                trigger.triggers.Remove(enter);
                trigger.triggers.Remove(exit);
                trigger.triggers.Remove(click);
            };
        }

        /// <summary>
        /// A click on the handler opens the popup beside it after onShow has run, or closes it if it
        /// is already open there.
        /// </summary>
        public void AddTrigger(ClickHandler trigger, Action onShow = null)
        {
            RemoveTrigger(trigger);
            Action click = () =>
            {
                if (IsVisible && CurrentUser == trigger.gameObject)
                    SetVisibleForced(false);
                else
                    ShowFor(trigger, onShow, false);
            };
            trigger.OnClick += click;
            _removeTriggers[trigger] = () =>
            {
                if (trigger) trigger.OnClick -= click;
            };
        }

        /// <summary>
        /// Unregisters the trigger; hideIfUser also closes the popup if it is open for it.
        /// </summary>
        public void RemoveTrigger(Component trigger, bool hideIfUser = false)
        {
            if (!trigger) return;
            if (_removeTriggers.TryGetValue(trigger, out var remove))
            {
                remove();
                _removeTriggers.Remove(trigger);
            }

            if (_hoveredTrigger == trigger) _hoveredTrigger = null;
            if (hideIfUser && IsVisible && CurrentUser == trigger.gameObject)
                SetVisibleForced(false, true);
        }

        public void ClearAllTriggers()
        {
            foreach (var trigger in _removeTriggers.Keys.ToArray())
                RemoveTrigger(trigger);
        }

        private static EventTrigger.Entry AddEntry(EventTrigger trigger, EventTriggerType type, Action action)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(_ => action());
            trigger.triggers.Add(entry);
            return entry;
        }

        private void HoverTrigger(Component trigger, Action onShow)
        {
            _hoveredTrigger = trigger;
            if (IsVisible && CurrentUser == trigger.gameObject)
            {
                _hidePending = false;
                return;
            }

            if (ShowDelay <= 0)
            {
                ShowFor(trigger, onShow, true);
                return;
            }

            InputHandler.Instance.CallTimerId(Id + "_show", ShowDelay, () =>
            {
                if (_hoveredTrigger == trigger) ShowFor(trigger, onShow, true);
            });
        }

        private void LeaveTrigger(Component trigger)
        {
            if (_hoveredTrigger == trigger) _hoveredTrigger = null;
            if (_shownByHover && IsVisible && CurrentUser == trigger.gameObject) StartHideTimer();
        }

        private void ShowFor(Component trigger, Action onShow, bool byHover)
        {
            if (!trigger) return;
            CurrentUser = trigger.gameObject;
            _shownByHover = byHover;
            onShow?.Invoke();
            SetVisibleForced(true);
        }

        #endregion

        #region Visibility

        public void Hide() => SetVisibleForced(false);

        public void HideImmediate() => SetVisibleForced(false, true);

        /// <summary>
        /// As SetVisibleForced, but a hide waits while CanHidePanelOverride says no.
        /// </summary>
        public void SetVisible(bool visible, bool animate = true)
        {
            if (!visible && !CanHidePanelOverride()) return;
            SetVisibleForced(visible, !animate);
        }

        public void SetVisibleForced(bool visible, bool immediate = false)
        {
            BaseInit();
            _hidePending = false;
            _fadeOut?.Kill();
            _fadeOut = null;

            if (visible)
            {
                gameObject.SetActive(true);
                _canvasGroup.alpha = 1f;
                _canvasGroup.blocksRaycasts = true;
                RectTr.SetAsLastSibling();
                RefreshPosition();
                InputHandler.Instance.SetClickOutside(ClickedOutside, RectTr, UserRectTr);
                if (IsVisible) return;
                WIsVisible.Value = true;
                OnShow?.Invoke();
                return;
            }

            if (_childPopup) _childPopup.SetVisibleForced(false, true);
            InputHandler.Instance.DeactivateClickOutside(RectTr);
            var wasVisible = IsVisible;
            WIsVisible.Value = false;
            IsDragged = false;
            IsHovered.Value = false;

            if (immediate || !gameObject.activeInHierarchy)
                gameObject.SetActive(false);
            else
            {
                _canvasGroup.blocksRaycasts = false;
                _fadeOut = _canvasGroup.DOFade(0f, FadeDuration).OnComplete(() =>
                {
                    _fadeOut = null;
                    gameObject.SetActive(false);
                });
            }

            if (wasVisible) OnHide?.Invoke();
        }

        private void StartHideTimer()
        {
            _hidePending = true;
            InputHandler.Instance.CallTimerId(Id + "_hide", HideDelay, TryAutoHide);
        }

        private void TryAutoHide()
        {
            if (!_hidePending) return;
            _hidePending = false;
            if (IsHovered || _hoveredTrigger || _childPopup && _childPopup.IsHovered) return;
            SetVisible(false);
        }

        /// <summary>
        /// A click in the child popup does not count as outside; then, and while closing is not
        /// allowed, the popup waits for the next click.
        /// </summary>
        private void ClickedOutside()
        {
            if (!IsVisible) return;
            if (_childPopup && _childPopup.IsVisible && _childPopup.IsHovered || !CanHidePanelOverride())
            {
                InputHandler.Instance.SetClickOutside(ClickedOutside, RectTr, UserRectTr);
                return;
            }

            SetVisibleForced(false);
        }

        #endregion

        #region Child popup and placement

        /// <summary>
        /// The popup opened from this one; it closes with this one, and hovering it keeps this one
        /// open. A different child that was open is closed.
        /// </summary>
        public void SetChildPopup(PopupPanel child)
        {
            if (_childPopup && _childPopup != child) _childPopup.SetVisibleForced(false, true);
            _childPopup = child;
        }

        public void ClearChildPopup() => _childPopup = null;

        /// <summary>
        /// Moves the content into this popup.
        /// </summary>
        public void InitContent(RectTransform content)
        {
            content.SetParent(RectTr, false);
            content.SetAsLastSibling();
        }

        private void RefreshPosition()
        {
            var user = UserRectTr;
            if (IsDragged || !user || PreferredAlignment == Alignment.None) return;
            RectTr.SetPointerAlignment(PreferredAlignment, null);
            RectTr.PlaceOnSide(user, PreferredAlignment, _placement);
            if (RectTr.parent is RectTransform parent) RectTr.KeepInBounds(parent, true);
        }

        protected virtual void LateUpdate()
        {
            if (SmartPositionOnUpdate && IsVisible) RefreshPosition();
        }

        #endregion

        #region Pointer

        public void OnPointerEnter(PointerEventData eventData)
        {
            IsHovered.Value = true;
            _hidePending = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            IsHovered.Value = false;
            if (_shownByHover && IsVisible) StartHideTimer();
        }

        public void OnBeginDrag(PointerEventData eventData) => IsDragged = true;

        public void OnDrag(PointerEventData eventData) => RectTr.position += (Vector3) eventData.delta;

        public void OnEndDrag(PointerEventData eventData)
        {
            if (RectTr.parent is RectTransform parent) RectTr.KeepInBounds(parent, true);
        }

        #endregion
    }
}
