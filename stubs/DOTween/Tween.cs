// Stand-in for DOTween (Demigiant): tweens that run over the UnityEngine stand-in's frame loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A running tween: from its start value (read when it starts) to its end value over the duration,
    /// eased, on the frame loop's time. Killed or completed tweens stop being active.
    /// </summary>
    public abstract class Tween
    {
        internal float Duration;
        internal float Elapsed;
        internal Ease EaseType = Ease.Unset;
        internal TweenCallback UpdateCallback;
        internal TweenCallback CompleteCallback;
        internal UnityEngine.Object Target;
        internal bool HasTarget;
        private bool _started;
        private bool _active = true;

        protected Tween(float duration, UnityEngine.Object target)
        {
            Duration = duration;
            Target = target;
            HasTarget = !ReferenceEquals(target, null);
            DOTween.Add(this);
        }

        /// <summary>Reads the start value.</summary>
        protected abstract void Begin();

        /// <summary>Sets the value at eased position t (0 start, 1 end; may overshoot).</summary>
        protected abstract void Apply(float t);

        public bool IsActive() => _active;

        public bool IsPlaying() => _active;

        /// <summary>Stops the tween; with complete the value jumps to its end and OnComplete runs.</summary>
        public void Kill(bool complete = false)
        {
            if (!_active) return;
            if (complete)
            {
                Finish();
                return;
            }
            _active = false;
        }

        /// <summary>Advances by dt seconds; called once a frame by DOTween.</summary>
        internal void Step(float dt)
        {
            if (!_active) return;
            if (HasTarget && Target == null)
            {
                // The target was destroyed: the tween dies quietly.
                _active = false;
                return;
            }
            if (!_started)
            {
                _started = true;
                Begin();
            }
            Elapsed += dt;
            if (Duration <= 0f || Elapsed >= Duration)
            {
                Finish();
                return;
            }
            Apply(Easing.Evaluate(EaseType, Elapsed / Duration));
            UpdateCallback?.Invoke();
        }

        private void Finish()
        {
            if (!_started)
            {
                _started = true;
                Begin();
            }
            _active = false;
            Apply(1f);
            UpdateCallback?.Invoke();
            CompleteCallback?.Invoke();
        }
    }

    /// <summary>A tween of one value (all DO… shortcuts and DOTween.To give one).</summary>
    public class Tweener : Tween
    {
        private readonly Action _begin;
        private readonly Action<float> _apply;

        internal Tweener(float duration, UnityEngine.Object target, Action begin, Action<float> apply)
            : base(duration, target)
        {
            _begin = begin;
            _apply = apply;
        }

        protected override void Begin() => _begin();

        protected override void Apply(float t) => _apply(t);
    }

    /// <summary>Chained settings (they return the tween they were called on).</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.UpdateCallback = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.CompleteCallback = action;
            return t;
        }
    }
}
