/*
 * Lets the user narrow a graph's X-axis range with a "from" and a "to" input, each clamped into an
 * outer range and each able to be locked or reset to a dynamic default. BaseInit wires the inputs,
 * buttons and lock watchables once; Init then supplies the ranges, and every edit goes through
 * SetRange, which clamps, refreshes both inputs and optionally raises OnAxisRangeChanged. Lock
 * flags live in two BoolWatchables whose change events redraw the toggle buttons. Showing the
 * panel focuses an input and, after a delay, subscribes to pointer-up so that a release outside
 * the panel's controls hides it again.
 */
using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    public class AxisPlotRendererXAxisRangeController : MonoBehaviour
    {
        [SerializeField] private FadeableElement _fader;
        [SerializeField] private Image _fadeOverlay;
        
        [Header("From")]
        [SerializeField] private Button _lowestValueButton;
        [SerializeField] private TMP_Text _lowestText;
        [SerializeField] private Button _toggleLockedFromButton;
        [SerializeField] private Image _toggleLockedFromIcon;
        [SerializeField] private TMP_Text _toggleLockedFromText;
        [SerializeField] private TMP_Text _defaultFromText;
        [SerializeField] private TMP_InputField _fromValueInput;
        
        [Header("To")]
        [SerializeField] private Button _highestValueButton;
        [SerializeField] private TMP_Text _highestText;
        [SerializeField] private Button _toggleLockedToButton;
        [SerializeField] private Image _toggleLockedToIcon;
        [SerializeField] private TMP_Text _toggleLockedToText;
        [SerializeField] private TMP_Text _defaultToText;
        [SerializeField] private TMP_InputField _toValueInput;
        
        [Header("Sprites")]
        [SerializeField] private Sprite _lockedIcon;
        [SerializeField] private Sprite _unlockedIcon;
        
        [Header("Stylables")]
        [SerializeField] private Image[] _bgs;
        
        /// <summary>
        /// Controls whose rects count as "inside" the panel: a pointer release over any of them
        /// keeps it open in TryClose.
        /// </summary>
        private RectTransform[] _tryCloseRectTr;
        
        /// <summary>
        /// Raised by SetRange only when invokeChanges is true, so Init never raises it and Clear
        /// does not either.
        /// </summary>
        public Action<FloatRange> OnAxisRangeChanged;

        /// <summary>
        /// True once the user pins the lower end; switching it off in SetFromLocked moves that end
        /// back to DynamicRange.From.
        /// </summary>
        public readonly BoolWatchable FromLocked = new BoolWatchable(false);
        public readonly BoolWatchable ToLocked = new BoolWatchable(false);

        /// <summary>
        /// Hard bounds for both ends; SetRange clamps into it, so it must be set before SetRange is
        /// called.
        /// </summary>
        public FloatRange OuterRange { get; private set; }
        public FloatRange DynamicRange { get; private set; }
        public FloatRange CurrentRange { get; private set; }

        public bool IsVisible => _fader.IsVisible;

        private bool _baseInited;
        private bool _tryCloseSubscribed;

        private void BaseInit()
        {
            // Guard makes BaseInit safe to call on every Init, so listeners are added only once.
            if (_baseInited)
                return;
            _baseInited = true;

            _tryCloseRectTr = new[]
            {
                _lowestValueButton.RectTr(),
                _lowestText.RectTr(),
                _toggleLockedFromButton.RectTr(),
                _defaultFromText.RectTr(),
                _fromValueInput.RectTr(),
                _highestValueButton.RectTr(),
                _highestText.RectTr(),
                _toggleLockedToButton.RectTr(),
                _defaultToText.RectTr(),
                _toValueInput.RectTr()
            };
            
            _fromValueInput.contentType = TMP_InputField.ContentType.DecimalNumber;
            // Each keystroke re-parses both fields; the bool only decides which side gets locked.
            _fromValueInput.onValueChanged.AddListener(_ => InputChanged(true));
            // On end of edit both fields are rewritten from CurrentRange, discarding any text that
            // InputChanged rejected.
            _fromValueInput.onEndEdit.AddListener(_ => SynchValueToInput());
            
            _toValueInput.contentType = TMP_InputField.ContentType.DecimalNumber;
            _toValueInput.onValueChanged.AddListener(_ => InputChanged(false));
            _toValueInput.onEndEdit.AddListener(_ => SynchValueToInput());

            _lowestValueButton.onClick.AddListener(LockToLowest);
            _highestValueButton.onClick.AddListener(LockToHighest);

            _toggleLockedFromButton.onClick.AddListener(ToggleFromLocked);
            _toggleLockedToButton.onClick.AddListener(ToggleToLocked);

            FromLocked.OnValueChanged += RefreshFromLockedVisuals;
            ToLocked.OnValueChanged += RefreshToLockedVisuals;
            
            // Called directly once so the buttons match the initial lock state before any change
            // event fires.
            RefreshFromLockedVisuals();
            RefreshToLockedVisuals();
        }

        public void Init(FloatRange currentRange, FloatRange dynamicRange, FloatRange maxRange)
        {
            // DynamicRange and OuterRange are assigned before SetRange because its clamping reads
            // OuterRange.
            BaseInit();
            
            DynamicRange = dynamicRange;
            OuterRange = maxRange;
            
            _lowestText.text = $"{OuterRange.From}";
            _highestText.text = $"{OuterRange.To}";
            _defaultFromText.text = $"{DynamicRange.From}";
            _defaultToText.text = $"{DynamicRange.To}";
            
            SetRange(currentRange.From, currentRange.To, false);
        }

        public void SetTheme(IUiStyle style)
        {
            _fadeOverlay.color = style.UiMedium.Alpha(0.5f);
            
            _fromValueInput.StyleInputField(style);
            _toValueInput.StyleInputField(style);
            _lowestValueButton.StyleButton(style, SelectableStyle.Dark, true);
            _highestValueButton.StyleButton(style, SelectableStyle.Dark, true);
            _toggleLockedFromButton.StyleButton(style, SelectableStyle.Dark, true);
            _toggleLockedToButton.StyleButton(style, SelectableStyle.Dark, true);

            new[] { _defaultFromText, _defaultToText, _lowestText, _highestText }.StyleText();

            foreach (var bg in _bgs)
            {
                bg.color = style.UiMedium.Alpha(0.8f);
            }
        }

        public void SetRange(float from, float to, bool invokeChanges)
        {
            // Each end is clamped on its own into OuterRange; nothing here makes from <= to. With
            // OuterRange 0..100, SetRange(-5, 120) gives 0..100.
            CurrentRange = new FloatRange(Mathf.Clamp(from, OuterRange.From, OuterRange.To), 
                Mathf.Clamp(to, OuterRange.From, OuterRange.To));

            // The button is disabled only while the end is locked and already within 0.001 of the
            // outer bound.
            _lowestValueButton.interactable = !FromLocked || Math.Abs(CurrentRange.From - OuterRange.From) > 0.001f;
            _highestValueButton.interactable = !ToLocked || Math.Abs(CurrentRange.To - OuterRange.To) > 0.001f;
            
            // Keeps the input texts in step with the clamped value, not the requested one.
            SynchValueToInput();
            
            if (invokeChanges)
                OnAxisRangeChanged?.Invoke(CurrentRange);
        }

        private void LockToLowest()
        {
            // The range event fires before the lock flag changes, so listeners still see the old
            // FromLocked value.
            SetRange(OuterRange.From, CurrentRange.To, true);
            FromLocked.Value = true;
        }

        private void LockToHighest()
        {
            SetRange(CurrentRange.From, OuterRange.To, true);
            ToLocked.Value = true;
        }
        
        private void SetFromLocked(bool locked)
        {
            // Locking keeps the current value; only unlocking moves the end back to the dynamic
            // default.
            if(!locked)
                SetRange(DynamicRange.From, CurrentRange.To, true);
            
            FromLocked.Value = locked;
        }

        private void SetToLocked(bool locked)
        {
            if(!locked)
                SetRange(CurrentRange.From, DynamicRange.To, true);
            
            ToLocked.Value = locked;
        }
        
        public void ToggleFromLocked()
        {
            SetFromLocked(!FromLocked);
        }

        public void ToggleToLocked()
        {
            SetToLocked(!ToLocked);
        }
        
        private void SynchValueToInput()
        {
            // SetTextWithoutNotify stops onValueChanged, so writing here does not re-enter
            // InputChanged.
            _fromValueInput.SetTextWithoutNotify($"{CurrentRange.From}");
            _toValueInput.SetTextWithoutNotify($"{CurrentRange.To}");
        }

        private void InputChanged(bool changedFrom)
        {
            var tempFrom = OuterRange.From;
            var tempTo = OuterRange.To;
            
            // On a failed parse float.TryParse sets the out value to 0, so the OuterRange defaults
            // above do not survive it.
            float.TryParse(_fromValueInput.text, out tempFrom);
            float.TryParse(_toValueInput.text, out tempTo);

            // Rejects a crossed pair: with from "20" and to "10" nothing changes until the text
            // becomes valid.
            if (tempFrom > tempTo || tempTo < tempFrom)
                return;
            
            // Rejects any typed end outside OuterRange rather than clamping it; with OuterRange
            // 0..100, to "150" is ignored.
            if(tempFrom < OuterRange.From || tempTo < OuterRange.From || tempFrom > OuterRange.To || tempTo > OuterRange.To)
                return;

            SetRange(tempFrom, tempTo, true);
            // Typing a valid value pins the side that was edited.
            if (changedFrom)
                FromLocked.Value = true;
            else
                ToLocked.Value = true;
        }

        private void ResetRange()
        {
            // Restores both ends to the dynamic default and notifies listeners.
            SetRange(DynamicRange.From, DynamicRange.To, true);
        }

        public void SetVisible(bool visible, bool fromMinInput)
        {
            _fader.SetVisible(visible);
            if (visible)
                EventSystem.current.SetSelectedGameObject(fromMinInput ? _fromValueInput.gameObject : _toValueInput.gameObject);
            
            // The subscription is re-evaluated after 0.5 from _fader.IsVisible at that moment, not
            // from the visible argument.
            InputHandler.Instance.CallTimer(0.5f, RefreshTryCloseSubscription);
        }

        private void RefreshTryCloseSubscription()
        {
            // _tryCloseSubscribed keeps TryClose subscribed at most once and lets it be removed
            // only if it was added.
            if (_fader.IsVisible && !_tryCloseSubscribed)
            {
                InputHandler.OnPointerUp += TryClose;
                _tryCloseSubscribed = true;
            }

            if (!_fader.IsVisible && _tryCloseSubscribed)
            {
                InputHandler.OnPointerUp -= TryClose;
                _tryCloseSubscribed = false;
            }
        }

        private void RefreshFromLockedVisuals()
        {
            // While locked the button shows the unlocked icon and "Set dynamic", offering the
            // action a click would perform.
            _toggleLockedFromIcon.sprite = FromLocked ? _unlockedIcon : _lockedIcon;
            _toggleLockedFromText.text = FromLocked ? "Set dynamic" : "Lock";
            var width = TextSizeMeasurer.MeasureWidth(_toggleLockedFromText);
            // The button is resized to the measured text width because its label switches between
            // two strings.
            _toggleLockedFromButton.RectTr().SetDeltaWidth(width);
        }

        private void RefreshToLockedVisuals()
        {
            _toggleLockedToIcon.sprite = ToLocked ? _unlockedIcon : _lockedIcon;
            _toggleLockedToText.text = ToLocked ? "Set dynamic" : "Lock";
            var width = TextSizeMeasurer.MeasureWidth(_toggleLockedToText);
            _toggleLockedToButton.RectTr().SetDeltaWidth(width);
        }

        private void TryClose()
        {
            bool CanClose()
            {
                foreach (var rectTr in _tryCloseRectTr)
                {
                    // Any release over one of the panel's own controls keeps it open.
                    if (rectTr.IntersectsPointer())
                        return false;
                }

                return true;
            }

            if (CanClose())
                SetVisible(false, true);
        }

        public void Clear()
        {
            // Setting the watchables fires their change events, so the lock buttons are redrawn as
            // unlocked.
            FromLocked.Value = false;
            ToLocked.Value = false;
            
            // Ranges drop to zero without raising OnAxisRangeChanged or rewriting the input texts.
            OuterRange = FloatRange.Zero;
            DynamicRange = FloatRange.Zero;
            CurrentRange = FloatRange.Zero;
        }
    }
}
