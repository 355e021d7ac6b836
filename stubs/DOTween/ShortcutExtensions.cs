// Stand-in for DOTween (Demigiant): the DO… shortcuts on Unity components the project calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Component

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var start = Vector3.zero;
            return new Tweener(duration, target, () => start = target.position,
                t => target.position = Snap(Lerp(start, endValue, t), snapping));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var start = Vector3.zero;
            return new Tweener(duration, target, () => start = target.localPosition,
                t => target.localPosition = Snap(Lerp(start, endValue, t), snapping));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.localPosition.x, t =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(Snap(Lerp(start, endValue, t), snapping), p.y, p.z);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.localPosition.y, t =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(p.x, Snap(Lerp(start, endValue, t), snapping), p.z);
            });
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.localPosition.z, t =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(p.x, p.y, Snap(Lerp(start, endValue, t), snapping));
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return new Tweener(duration, target, () => start = target.localScale,
                t => target.localScale = Lerp(start, endValue, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Rotates to the euler angles the shortest way round each axis.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is ignored, so every call turns the shortest way. In DOTween,
            // RotateMode.FastBeyond360 turns the full difference, and WorldAxisAdd and
            // LocalAxisAdd add endValue to the current rotation.
            var start = Vector3.zero;
            var delta = Vector3.zero;
            return new Tweener(duration, target,
                () =>
                {
                    start = target.eulerAngles;
                    delta = ShortestDelta(start, endValue);
                },
                t => target.eulerAngles = start + delta * t);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // As in DORotate, mode is ignored here, so every call turns the shortest way, unlike
            // DOTween's other rotate modes.
            var start = Vector3.zero;
            var delta = Vector3.zero;
            return new Tweener(duration, target,
                () =>
                {
                    start = target.localEulerAngles;
                    delta = ShortestDelta(start, endValue);
                },
                t => target.localEulerAngles = start + delta * t);
        }

        // RectTransform

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var start = Vector2.zero;
            return new Tweener(duration, target, () => start = target.sizeDelta,
                t => target.sizeDelta = Snap(Lerp(start, endValue, t), snapping));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.anchoredPosition.x,
                t => target.anchoredPosition = new Vector2(Snap(Lerp(start, endValue, t), snapping), target.anchoredPosition.y));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.anchoredPosition.y,
                t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Snap(Lerp(start, endValue, t), snapping)));
        }

        // Graphics, materials, groups

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            var start = default(Color);
            return new Tweener(duration, target, () => start = target.color,
                t => target.color = Lerp(start, endValue, t));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.color.a,
                t => target.color = WithAlpha(target.color, Lerp(start, endValue, t)));
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.color.a,
                t => target.color = WithAlpha(target.color, Lerp(start, endValue, t)));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.alpha,
                t => target.alpha = Lerp(start, endValue, t));
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.orthographicSize,
                t => target.orthographicSize = Lerp(start, endValue, t));
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return new Tweener(duration, target, () => start = target.value,
                t => target.value = Snap(Lerp(start, endValue, t), snapping));
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
        {
            var start = Vector2.zero;
            return new Tweener(duration, target,
                () => start = new Vector2(target.preferredWidth, target.preferredHeight),
                t =>
                {
                    var v = Snap(Lerp(start, endValue, t), snapping);
                    target.preferredWidth = v.x;
                    target.preferredHeight = v.y;
                });
        }

        // Helpers (unclamped, so overshooting eases overshoot)

        private static float Lerp(float a, float b, float t) => a + (b - a) * t;

        private static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
            => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));

        private static Color Lerp(Color a, Color b, float t)
            => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));

        private static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

        private static float Snap(float v, bool snapping) => snapping ? (float)System.Math.Round(v) : v;

        private static Vector2 Snap(Vector2 v, bool snapping) => snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;

        private static Vector3 Snap(Vector3 v, bool snapping)
            => snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;

        private static Vector3 ShortestDelta(Vector3 from, Vector3 to)
            => new Vector3(ShortestDelta(from.x, to.x), ShortestDelta(from.y, to.y), ShortestDelta(from.z, to.z));

        private static float ShortestDelta(float from, float to)
        {
            var d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }
    }
}
