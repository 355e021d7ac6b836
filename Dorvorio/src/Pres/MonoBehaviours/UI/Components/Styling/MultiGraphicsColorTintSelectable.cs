/*
 * Tints several groups of Graphics from their own ColorBlocks as a shared interaction state
 * changes, with the Selectable's own transition switched off. Pointer and selection events, plus a
 * per-frame check of Selectable.interactable, set flags. RefreshState turns the flags into one
 * state and stores it in a watchable, whose change handler, wired in Start, tweens each graphic
 * toward that state's color. ForceRefreshColors applies the current state directly, and a running
 * tween per graphic is finished before a new one starts.
 */
using System;
using DG.Tweening;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Utils.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Dorvorio.Pres.MonoBehaviours.UI.Components.Styling.MultiGraphicsColorTintSelectable.SelectableState;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Styling
{
    public class MultiGraphicsColorTintSelectable : MonoBehaviour,
                                                    IPointerEnterHandler, IPointerExitHandler,
                                                    IPointerDownHandler, IPointerUpHandler,
                                                    ISelectHandler, IDeselectHandler {
        public enum SelectableState
        {
            Idle,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        /// <summary>
        /// Its OnChanged is set only in Start, so before that a state change recolors nothing by
        /// itself.
        /// </summary>
        private readonly SWatchable<SelectableState> _state = new SWatchable<SelectableState>(Idle);

        private Selectable _selectable;
        [SerializeField]
        private TintTarget[] _tintTargets;

        private bool _isHovered;
        private bool _isPressed;
        private bool _isSelected;
        private bool _isDisabled;

        /// <summary>
        /// One tween slot per graphic, indexed by tint target and then by graphic within it.
        /// </summary>
        private DG.Tweening.Tween[][] _tweens;

        private Selectable Selectable => _selectable ??= GetComponent<Selectable>();

        public TintTarget[] TintTargets
        {
            get => _tintTargets;
            set
            {
                _tintTargets = value;
                RefreshTweenArray();
                ForceRefreshColors(false);
            }
        }

        [UsedImplicitly] private void Start() {
            RefreshTweenArray();
            _state.OnChanged = UpdateState;
            ForceRefreshColors(false);
        }

        /// <summary>
        /// OnEnable runs before Start, so this first pass colors the graphics only through the
        /// direct call inside ForceRefreshColors.
        /// </summary>
        [UsedImplicitly] void OnEnable() => ForceRefreshColors(false);

        [UsedImplicitly] void OnDisable() {
            // Flags are cleared so the component comes back Idle on re-enable, with no stale hover
            // or press.
            _isHovered = false;
            _isPressed = false;
            _isSelected = false;
            _isDisabled = false;
            ForceRefreshColors(false);
        }

        [UsedImplicitly] private void Update() {
            // Interactability is polled each frame, and the state is refreshed only when it flips.
            if (_isDisabled == !Selectable.interactable) return;
            _isDisabled = !Selectable.interactable;
            RefreshState();
        }

        public void OnPointerEnter(PointerEventData eventData) {
            _isHovered = true;
            RefreshState();
        }

        public void OnPointerExit(PointerEventData eventData) {
            _isHovered = false;
            RefreshState();
        }


        public void OnPointerDown(PointerEventData eventData) {
            _isPressed = true;
            RefreshState();
        }

        public void OnPointerUp(PointerEventData eventData) {
            _isPressed = false;
            RefreshState();
        }

        public void OnSelect(BaseEventData eventData) {
            _isSelected = true;
            RefreshState();
        }

        public void OnDeselect(BaseEventData eventData) {
            _isSelected = false;
            RefreshState();
        }

        public void ForceRefreshColors(bool tryTween) {
            // Turns off the Selectable's built-in transition so only this component tints, then
            // applies the state directly, so colors are set even if the state value did not
            // change.
            Selectable.transition = Selectable.Transition.None;
            Selectable.enabled = false;

            RefreshState();
            UpdateState(_state.Value, tryTween);

            Selectable.enabled = true;
        }

        private void RefreshState() {
            // Priority runs Disabled, Selected, Pressed, Highlighted, Idle: hovered and pressed
            // shows Pressed; selected shows Selected even while pressed.
            SelectableState GetState() {
                if (_isDisabled) return Disabled; // By default, MonoBehaviours' OnDisable method is called after the selectable's state is set internally to Disabled, so prioritize Disabled here.
                if (_isSelected) return Selected;
                if (_isPressed) return Pressed;
                if (_isHovered) return Highlighted;
                return Idle;
            }
            ForceSetState(GetState());
        }

        /// <summary>
        /// The next RefreshState replaces this value with the one derived from the flags.
        /// </summary>
        public void ForceSetState(SelectableState state) => _state.Value = state;

        private void RefreshTweenArray() {
            // A null target array gives an empty outer array; each inner array matches its
            // target's graphic count.
            _tweens =  new DG.Tweening.Tween[_tintTargets?.Length ?? 0][];
            if (_tweens.HasContent()) {
                for (var i = 0; i < _tintTargets.Length; i++) {
                    var tintTarget = _tintTargets[i];
                    _tweens[i] = new DG.Tweening.Tween[tintTarget.Graphics.Length];
                }
            }
        }

        private void UpdateState(SelectableState state) => UpdateState(state, true);
        private void UpdateState(SelectableState state, bool tryTween) {
            Color GetStateColor(ColorBlock colors) {
                switch (state) {
                    case Idle: return colors.normalColor;
                    case Highlighted: return colors.highlightedColor;
                    case Pressed: return colors.pressedColor;
                    case Selected: return colors.selectedColor;
                    case Disabled: return colors.disabledColor;
                    default: throw new ArgumentOutOfRangeException(nameof(state), state, null);
                }
            }

            if (TintTargets != null) {
                // Rebuilds the slots if they are missing or empty, or if the number of targets
                // changed.
                if (!_tweens.HasContent() || _tweens.Length != _tintTargets.Length) RefreshTweenArray();
                for (var i = 0; i < TintTargets.Length; i++) {
                    var tintTarget = TintTargets[i];
                    var targetColor = GetStateColor(tintTarget.Colors);
                    for (var j = 0; j < tintTarget.Graphics.Length; j++) {
                        var graphic = tintTarget.Graphics[j];
                        var oldTween = _tweens[i][j];
                        // Kill(true) completes the running tween, snapping its graphic to that
                        // tween's end color before the new color is applied.
                        oldTween?.Kill(true);
                        // Inactive graphics and non-tweened refreshes get the color at once;
                        // others fade over the ColorBlock's fadeDuration.
                        if (tryTween && graphic.gameObject.activeSelf) {
                            _tweens[i][j] = graphic.DOColor(targetColor, tintTarget.Colors.fadeDuration);
                        } else {
                            graphic.color = targetColor;
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Graphics that share one ColorBlock; the single-graphic constructor wraps the graphic in a
    /// one-element array.
    /// </summary>
    [Serializable]
    public struct TintTarget
    {
        public Graphic[] Graphics;
        public ColorBlock Colors;

        public TintTarget(Graphic graphic, ColorBlock colors) : this(new[] { graphic }, colors) { }

        public TintTarget(Graphic[] graphics, ColorBlock colors) {
            Graphics = graphics;
            Colors = colors;
        }
    }
}
