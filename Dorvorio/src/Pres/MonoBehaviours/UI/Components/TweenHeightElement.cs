using DG.Tweening;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Opens and closes an element by tweening its height between 0 and the expanded height
    /// (capped at MaxExpandedHeight); while open it is also ExpandedWidth wider. A closed element is
    /// deactivated once the tween ends.
    /// </summary>
    public class TweenHeightElement : MonoBehaviour
    {
        private const float TweenDuration = 0.2f;

        public float ExpandedHeight { get; set; }
        public float ExpandedWidth { get; set; }
        public float MaxExpandedHeight { get; set; } = float.MaxValue;

        private RectTransform _rectTr;
        private Tween _tween;

        public RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();

        public float GetExpandedHeight() => Mathf.Min(ExpandedHeight, MaxExpandedHeight);

        public void Show() => SetExpanded(true);

        public void Hide() => SetExpanded(false);

        public void SetExpandedImmediate(bool expanded) => SetExpanded(expanded, false);

        public void SetExpanded(bool expanded, bool tween = true)
        {
            _tween?.Kill();
            _tween = null;
            var size = expanded ? new Vector2(ExpandedWidth, GetExpandedHeight()) : new Vector2(0f, 0f);
            if (expanded) gameObject.SetActive(true);

            if (!tween || !gameObject.activeInHierarchy)
            {
                RectTr.sizeDelta = size;
                gameObject.SetActive(expanded);
                return;
            }

            _tween = RectTr.DOSizeDelta(size, TweenDuration).OnComplete(() =>
            {
                _tween = null;
                gameObject.SetActive(expanded);
            });
        }
    }
}
