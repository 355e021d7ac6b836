using System;
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Shows and hides its object by fading the alpha of a CanvasGroup, which it adds if missing.
    /// The object stays active; only SetActiveImmediate changes that. A hidden element keeps
    /// HiddenAlpha (0 by default), so it can also be used to dim an element instead of removing it.
    /// </summary>
    public class FadeableElement : MonoBehaviour
    {
        public enum RaycastSetting
        {
            /// <summary>
            /// Takes pointer input while visible, and while hidden only if HiddenAlpha leaves it
            /// showing.
            /// </summary>
            Default,
            MatchVisibility,
            AlwaysOn
        }

        private const float FadeDuration = 0.2f;

        private CanvasGroup _canvasGroup;
        private Tween _tween;
        private float _hiddenAlpha;
        private float _visibleAlpha = 1f;
        private RaycastSetting _raycastSettings;

        private CanvasGroup CanvasGroup => _canvasGroup ? _canvasGroup : _canvasGroup = gameObject.EnsureComponent<CanvasGroup>();

        /// <summary>
        /// True from the start of a show until a hide has finished fading.
        /// </summary>
        public bool IsVisible { get; private set; } = true;

        /// <summary>
        /// The visibility last asked for, which a running fade is heading to.
        /// </summary>
        public bool QueuedVisible { get; private set; } = true;

        public float HiddenAlpha
        {
            get => _hiddenAlpha;
            set
            {
                _hiddenAlpha = value;
                RefreshIdleState();
            }
        }

        public float VisibleAlpha
        {
            get => _visibleAlpha;
            set
            {
                _visibleAlpha = value;
                RefreshIdleState();
            }
        }

        public RaycastSetting RaycastSettings
        {
            get => _raycastSettings;
            set
            {
                _raycastSettings = value;
                RefreshRaycasts();
            }
        }

        public static void SetMultipleVisible(IEnumerable<FadeableElement> elements, bool visible)
        {
            foreach (var element in elements)
                element.SetVisible(visible);
        }

        public void Show() => SetVisible(true);

        public void Hide() => SetVisible(false);

        public void ShowImmediate() => SetVisibleImmediate(true);

        public void HideImmediate() => SetVisibleImmediate(false);

        public void SetVisible(bool visible) => SetVisible(visible, null);

        /// <summary>
        /// Fades to the state; onComplete runs once the fade has finished, also when the element
        /// was already in that state.
        /// </summary>
        public void SetVisible(bool visible, Action onComplete)
        {
            if (visible == QueuedVisible && _tween == null && onComplete == null) return;

            KillTween();
            QueuedVisible = visible;
            if (visible) IsVisible = true;
            RefreshRaycasts();

            _tween = CanvasGroup.DOFade(visible ? VisibleAlpha : HiddenAlpha, FadeDuration).OnComplete(() =>
            {
                _tween = null;
                IsVisible = visible;
                onComplete?.Invoke();
            });
        }

        /// <summary>
        /// Activates or deactivates the object and sets the matching visibility without a fade.
        /// </summary>
        public void SetActiveImmediate(bool active)
        {
            gameObject.SetActive(active);
            SetVisibleImmediate(active);
        }

        private void SetVisibleImmediate(bool visible)
        {
            KillTween();
            QueuedVisible = visible;
            IsVisible = visible;
            CanvasGroup.alpha = visible ? VisibleAlpha : HiddenAlpha;
            RefreshRaycasts();
        }

        private void KillTween()
        {
            _tween?.Kill();
            _tween = null;
        }

        /// <summary>
        /// A new alpha applies at once unless a fade is running, which then ends on the new value
        /// the next time visibility is set.
        /// </summary>
        private void RefreshIdleState()
        {
            if (_tween != null) return;
            CanvasGroup.alpha = QueuedVisible ? VisibleAlpha : HiddenAlpha;
            RefreshRaycasts();
        }

        /// <summary>
        /// Controls take input wherever pointer input reaches them, so a dimmed element stays usable.
        /// </summary>
        private void RefreshRaycasts()
        {
            CanvasGroup.blocksRaycasts = RaycastSettings switch
            {
                RaycastSetting.AlwaysOn => true,
                RaycastSetting.MatchVisibility => QueuedVisible,
                _ => QueuedVisible || HiddenAlpha > 0f
            };
            CanvasGroup.interactable = CanvasGroup.blocksRaycasts;
        }

        private void OnDestroy() => KillTween();
    }
}
