using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.Utils
{
    public static class ScrollRectExtensions
    {
        /// <summary>
        /// Scrolls vertically the least distance that brings the target (inside the content) into
        /// the viewport.
        /// </summary>
        public static void ScrollTo(this ScrollRect scrollRect, RectTransform target)
        {
            var content = scrollRect.content;
            var viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform) scrollRect.transform;
            var scrollable = content.rect.height - viewport.rect.height;
            if (scrollable <= 0) return;

            // Distances from the content's top edge, growing downwards.
            var contentTop = content.position.y + content.rect.yMax;
            var targetTop = contentTop - (target.position.y + target.rect.yMax);
            var targetBottom = contentTop - (target.position.y + target.rect.yMin);
            var scrolled = (1 - scrollRect.verticalNormalizedPosition) * scrollable;

            if (targetTop < scrolled) scrolled = targetTop;
            else if (targetBottom > scrolled + viewport.rect.height) scrolled = targetBottom - viewport.rect.height;

            scrollRect.verticalNormalizedPosition = 1 - Mathf.Clamp01(scrolled / scrollable);
        }
    }
}
