using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Snapshot of where a RectTransform sits: parent, pivot, anchors, offsets and anchored
    /// position; see RectTransformExtensions.GetRectTransformState and SetRectTransformState.
    /// </summary>
    public struct RectTransformState
    {
        public Transform Parent;
        public Vector2 Pivot;
        public Vector2 AnchorMin;
        public Vector2 AnchorMax;
        public Vector2 OffsetMin;
        public Vector2 OffsetMax;
        public Vector2 AnchoredPosition;
    }
}
