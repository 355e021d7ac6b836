/*
 * Animates a taskbar anchored at the top of the canvas between a subclass-defined height and zero,
 * fading it in or out at the same time. SetActive drives the fader and SetHeight, then publishes
 * the new active flag. SetHeight tweens the rect's size delta and writes the live rect height into
 * ActiveHeight on each tween frame, so listeners can follow the animation rather than only its end
 * value. The RectTransform and fader components are fetched lazily and added on first access if
 * missing.
 */
using DG.Tweening;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{
    /// <summary>
    /// Base class representing taskbars positioned at the top of the canvas.
    /// </summary>
    public abstract class TaskbarBase : MonoBehaviour
    {
        private RectTransform _rectTr;
        private FadeableElement _fader;

        private Tweener _heightTween;

        /// <summary>
        /// Represents the base height of the taskbar when fully visible.
        /// </summary>
        public abstract float BaseHeight { get; }

        /// <summary>
        /// Resolved on first access and cached; the component is added to the GameObject if it does
        /// not already exist.
        /// </summary>
        public RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.EnsureComponent<RectTransform>());
        public FadeableElement Fader => _fader ?? (_fader = gameObject.EnsureComponent<FadeableElement>());
        /// <summary>
        /// Updated from the tween's OnUpdate, so it tracks the animated height, not TargetHeight.
        /// </summary>
        public readonly FloatWatchable ActiveHeight = new FloatWatchable();
        public readonly BoolWatchable IsActive = new BoolWatchable();
        /// <summary>
        /// Set at once when a height change starts, before the tween reaches it.
        /// </summary>
        protected float TargetHeight { get; private set; }

        [UsedImplicitly]
        private void Start() => RectTr.pivot = new Vector2(.5f, 1);

        public void SetActive(bool active)
        {
            Fader.SetVisible(active);
            SetHeight(active ? BaseHeight : 0);

            // Published immediately, while the fade and height tweens are still running.
            IsActive.Value = active;
        }

        protected void SetHeight(float height)
        {
            TargetHeight = height;

            // Killing the running tween keeps two tweens from writing sizeDelta at once when
            // SetHeight is called again within 0.2s.
            _heightTween?.Kill();
            // Vector2.up * height gives a size delta of (0, height), so width follows the anchors
            // and only height is animated.
            _heightTween = RectTr.DOSizeDelta(Vector2.up * height, .2f)
                .OnUpdate(() => ActiveHeight.Value = RectTr.Height());
        }
    }
}
