// Plain stand-in for the Unity engine: UnityEngine.RectTransform.
// Keeps anchors, pivot, sizeDelta and anchoredPosition; rect and localPosition follow from them and the parent's rect.
using System.Linq;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _anchoredPosition;

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set => Change(ref _anchorMin, value);
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set => Change(ref _anchorMax, value);
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => Change(ref _pivot, value);
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => Change(ref _sizeDelta, value);
        }

        public Vector2 anchoredPosition
        {
            get => _anchoredPosition;
            set => _anchoredPosition = value;
        }

        public Vector2 offsetMin
        {
            get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                var offset = value - offsetMin;
                _anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
                sizeDelta = _sizeDelta - offset;
            }
        }

        public Vector2 offsetMax
        {
            get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                var offset = value - offsetMax;
                _anchoredPosition += Vector2.Scale(offset, _pivot);
                sizeDelta = _sizeDelta + offset;
            }
        }

        private Rect ParentRect => _parent is RectTransform p ? p.rect : default;

        /// <summary>Own rectangle in local space (origin at the pivot).</summary>
        public Rect rect
        {
            get
            {
                // A root canvas covers the screen, as a screen-space canvas does in Unity.
                var size = IsScreen
                    ? new Vector2(Screen.width, Screen.height)
                    : Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                var parentRect = ParentRect;
                return parentRect.min + Vector2.Scale(parentRect.size, _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot));
            }
        }

        /// <summary>A root canvas: Unity drives its rect transform to the screen (a blank object is given no canvas for asking).</summary>
        private bool IsScreen => !(_parent is RectTransform) && GetComponents<Canvas>().Length > 0;

        internal override Vector3 GetLocalPosition()
        {
            // A root canvas lies on the screen, its pivot at that point of it (the centre), in pixels.
            var p = IsScreen ? Vector2.Scale(_pivot, new Vector2(Screen.width, Screen.height)) : AnchorReference + _anchoredPosition;
            return new Vector3(p.x, p.y, _localPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            _anchoredPosition = (Vector2)value - AnchorReference;
            _localPosition.z = value.z;
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var i = (int)axis;
            var d = _sizeDelta;
            d[i] = size - ParentRect.size[i] * (_anchorMax[i] - _anchorMin[i]);
            sizeDelta = d;
        }

        private void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin);
            corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax);
            corners[3] = new Vector3(r.xMax, r.yMin);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            var m = localToWorldMatrix;
            for (var i = 0; i < 4; i++) corners[i] = m.MultiplyPoint3x4(corners[i]);
        }

        private void Change(ref Vector2 field, Vector2 value)
        {
            if (field == value) return;
            field = value;
            if (_gameObject != null && _gameObject.IsLive) DimensionsChanged();
        }

        /// <summary>Unity sends OnRectTransformDimensionsChange to this object and to the children stretched with it.</summary>
        private void DimensionsChanged()
        {
            Lifecycle.Send(_gameObject, "OnRectTransformDimensionsChange");
            foreach (var child in _children.OfType<RectTransform>().ToList())
            {
                if (child._anchorMin != child._anchorMax) child.DimensionsChanged();
            }
        }
    }
}
