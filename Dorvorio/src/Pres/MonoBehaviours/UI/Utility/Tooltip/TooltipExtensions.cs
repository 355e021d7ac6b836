using Dorvorio.Core.Util;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip
{
    /// <summary>
    /// Placement of tooltips and popups beside a target. The alignment names the side of the
    /// target the box goes on; the box is centred on the target along that side.
    /// </summary>
    public static class TooltipExtensions
    {
        public const float StandardSpacing = 4f;

        /// <summary>
        /// Width and height of the tooltip arrow, which points up in its sprite.
        /// </summary>
        public static readonly Vector2 ArrowSize = new Vector2(12f, 6f);

        /// <summary>
        /// The offset that moves a point away from its target toward the given side.
        /// </summary>
        public static Vector2 GetOffset(this Alignment alignment, float spacing) => alignment switch
        {
            Alignment.Top => Vector2.up * spacing,
            Alignment.Bottom => Vector2.down * spacing,
            Alignment.Left => Vector2.left * spacing,
            Alignment.Right => Vector2.right * spacing,
            _ => Vector2.zero
        };

        /// <summary>
        /// Sets the pivot on the edge that faces the target, and puts the arrow, if any, on that
        /// edge pointing at the target. With None the pivot is the top-left corner, for boxes that
        /// follow the pointer.
        /// </summary>
        public static void SetPointerAlignment(this RectTransform rectTr, Alignment alignment, RectTransform arrow)
        {
            var (pivot, rotation) = alignment switch
            {
                Alignment.Top => (new Vector2(0.5f, 0f), 180f),
                Alignment.Bottom => (new Vector2(0.5f, 1f), 0f),
                Alignment.Left => (new Vector2(1f, 0.5f), 270f),
                Alignment.Right => (new Vector2(0f, 0.5f), 90f),
                _ => (new Vector2(0f, 1f), 0f)
            };
            rectTr.SetPivot(pivot);
            if (!arrow) return;

            arrow.anchorMin = arrow.anchorMax = pivot;
            arrow.pivot = new Vector2(0.5f, 0f);
            arrow.localEulerAngles = Vector3.forward * rotation;
            arrow.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Moves the box so its pivot (see SetPointerAlignment) sits on the target's side, the
        /// spacing and the arrow's height away from it.
        /// </summary>
        public static void PlaceOnSide(this RectTransform rectTr, RectTransform target, Alignment alignment, PlaceOnSideSettings settings)
        {
            var bounds = target.GetRectBounds();
            var center = bounds.Center;
            var edge = alignment switch
            {
                Alignment.Top => new Vector2(center.x, bounds.Top),
                Alignment.Bottom => new Vector2(center.x, bounds.Bottom),
                Alignment.Left => new Vector2(bounds.Left, center.y),
                Alignment.Right => new Vector2(bounds.Right, center.y),
                _ => center
            };
            var gap = settings.Spacing + (settings.Arrow ? settings.Arrow.rect.height : 0f);
            rectTr.position = (Vector3) (edge + alignment.GetOffset(gap));
        }
    }
}
