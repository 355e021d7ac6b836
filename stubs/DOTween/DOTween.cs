// Stand-in for DOTween (Demigiant): the static entry point and the per-frame driver of every tween.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static int _scheduledFrame = -1;
        private static int _lastStepFrame = -1;
        private static int _lastSeenFrame;

        /// <summary>Tweens a value read through getter and written through setter to endValue.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, null,
                () => start = getter(),
                t => setter(start + (endValue - start) * t));
        }

        /// <summary>Kills every running tween; with complete each jumps to its end first.</summary>
        public static int KillAll(bool complete = false)
        {
            var all = _tweens.ToArray();
            _tweens.Clear();
            foreach (var tween in all)
            {
                tween.Kill(complete);
            }
            return all.Length;
        }

        /// <summary>Kills the running tweens of target; with complete each jumps to its end first.</summary>
        public static int Kill(object target, bool complete = false)
        {
            var killed = _tweens.FindAll(t => t.IsActive() && ReferenceEquals(t.Target, target));
            foreach (var tween in killed)
            {
                tween.Kill(complete);
            }
            return killed.Count;
        }

        internal static void Add(Tween tween)
        {
            DropAfterLoopReset();
            _tweens.Add(tween);
            Schedule();
        }

        /// <summary>
        /// The frame count only goes back when the frame loop was reset (a new scene and time): the
        /// tweens of the old one are dropped and any pending step request is forgotten.
        /// </summary>
        private static void DropAfterLoopReset()
        {
            if (Time.frameCount < _lastSeenFrame)
            {
                _tweens.Clear();
                _scheduledFrame = -1;
                _lastStepFrame = -1;
            }
            _lastSeenFrame = Time.frameCount;
        }

        /// <summary>
        /// Asks the frame loop to step the tweens at the start of the next frame. A request older than
        /// the last frame (e.g. dropped by a loop reset) is made again.
        /// </summary>
        private static void Schedule()
        {
            if (_scheduledFrame >= 0 && Time.frameCount <= _scheduledFrame + 1) return;
            _scheduledFrame = Time.frameCount;
            FrameLoop.Post(Step);
        }

        private static void Step()
        {
            DropAfterLoopReset();
            _scheduledFrame = -1;
            if (_lastStepFrame == Time.frameCount) return;
            _lastStepFrame = Time.frameCount;

            var dt = Time.deltaTime;
            foreach (var tween in _tweens.ToArray())
            {
                try
                {
                    tween.Step(dt);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a failing tween is logged and dropped, the others go on.
                    Debug.LogWarning("DOTween: a tween failed and was killed: " + e);
                    tween.Kill();
                }
            }
            _tweens.RemoveAll(t => !t.IsActive());
            if (_tweens.Count > 0) Schedule();
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
