/*
 * Animates a plot's axis range toward a target. The target is the locked range when one is set,
 * otherwise the maximum range reported by the data. Each new target starts two 0.25-second DOTween
 * tweens, one per end of CurrentScale. OnChanged fires on every tween step so the plot can redraw.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs {
    public class ScaleController {
        public readonly UnitType Unit;
        public Action OnChanged;
        public FloatRange CurrentScale { get; private set; }
        public FloatRange MaxScaleRange { get; private set; }
        public FloatRange LockedScale { get; private set; }
        public bool HasLockedScale { get; private set; }

        private FloatRange _targetScale;
        private float _tweenTime;

        public ScaleController(FloatRange initialScale, UnitType unit) {
            CurrentScale = initialScale;
            Unit = unit;
        }

        public void SetMaxScaleRange(FloatRange scale) {
            MaxScaleRange = scale;
            // While locked, a new data range is stored but moves nothing until SetDynamicScaling
            // is called.
            if (!HasLockedScale) RefreshScale();
        }

        public void SetDynamicScaling() {
            HasLockedScale = false;
            RefreshScale();
        }

        public void SetLockedScale(FloatRange lockedScale) {
            LockedScale = lockedScale;
            HasLockedScale = true;
            RefreshScale();
        }

        private void RefreshScale() {
            var target = HasLockedScale ? LockedScale : MaxScaleRange;

            // A target is skipped when its upper end is within 0.0001 of the current target's
            // upper end; the lower end is not compared.
            if (Math.Abs(target.To - _targetScale.To) < 0.0001f) return;

            _targetScale = target;

            //Min
            DOTween.To(
                () => CurrentScale.From,
                x => {
                    var fixedValue = GetFixedScale(x);
                    // Each tween rebuilds the range keeping the other end's latest value, so the
                    // two tweens can run side by side.
                    CurrentScale = new FloatRange(fixedValue, CurrentScale.To);
                    OnChanged?.Invoke();
                },
                _targetScale.From,
                0.25f);

            //Max
            DOTween.To(
                () => CurrentScale.To,
                x => {
                    var fixedValue = GetFixedScale(x);
                    CurrentScale = new FloatRange(CurrentScale.From, fixedValue);
                    OnChanged?.Invoke();
                },
                _targetScale.To,
                0.25f);
        }



        private float GetFixedScale(float value) {
            // Values up to 10 pass through unchanged, so 7.5 stays 7.5; larger ones round up to
            // whole numbers, so 12.3 becomes 13.
            if (value <= 10) return value;

            return Mathf.CeilToInt(value);
        }
    }
}
