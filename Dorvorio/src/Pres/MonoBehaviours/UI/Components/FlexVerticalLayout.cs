using System;
using System.Linq;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Lays its children out left to right, starting a new row when the next child does not fit
    /// the width, and sets its own height (and its LayoutElement's) to the rows. With fit width on,
    /// the width shrinks to the widest row, up to the given maximum. The layout is redone in
    /// LateUpdate after SetLayoutDirty.
    /// </summary>
    public class FlexVerticalLayout : MonoBehaviour
    {
        public Vector2 Spacing;
        public RectOffset Padding = new RectOffset();

        /// <summary>
        /// A height every child is given; null keeps each child's own height.
        /// </summary>
        public float? ForceItemHeight { get; set; }

        public Action<float> OnHeightChanged;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ? _rectTr : _rectTr = GetComponent<RectTransform>();

        private RectTransform[] _children = new RectTransform[0];
        private bool _childrenAuto = true;
        private bool _useFitWidth;
        private float _fitWidth;
        private bool _isDirty;
        private float _height = -1f;

        public void SetUseFitWidth(bool useFitWidth, float maxWidth)
        {
            _useFitWidth = useFitWidth;
            _fitWidth = maxWidth;
            SetLayoutDirty();
        }

        /// <summary>
        /// Lays out these children, in this order, instead of the object's own active children.
        /// </summary>
        public void SetChildren(RectTransform[] children, bool layoutNow)
        {
            _childrenAuto = false;
            _children = children;
            if (layoutNow) Rebuild();
            else SetLayoutDirty();
        }

        /// <summary>
        /// With auto on, the children laid out are the object's active children in sibling order.
        /// </summary>
        public void SetChildrenAuto(bool childrenAuto)
        {
            _childrenAuto = childrenAuto;
            SetLayoutDirty();
        }

        public void SetLayoutDirty() => _isDirty = true;

        private void LateUpdate()
        {
            if (_isDirty) Rebuild();
        }

        private void Rebuild()
        {
            _isDirty = false;
            var children = _childrenAuto
                ? RectTr.Cast<Transform>().Select(t => t as RectTransform).ToArray()
                : _children;

            var maxWidth = _useFitWidth ? _fitWidth : RectTr.rect.width;
            float x = Padding.left, y = Padding.top, rowHeight = 0f, widest = 0f;
            foreach (var child in children.Where(c => c && c.gameObject.activeSelf))
            {
                var size = new Vector2(child.rect.width, ForceItemHeight ?? child.rect.height);
                if (x > Padding.left && x + size.x > maxWidth - Padding.right)
                {
                    x = Padding.left;
                    y += rowHeight + Spacing.y;
                    rowHeight = 0f;
                }

                child.anchorMin = child.anchorMax = child.pivot = Vector2.up;
                child.sizeDelta = size;
                child.anchoredPosition = new Vector2(x, -y);
                x += size.x + Spacing.x;
                rowHeight = Mathf.Max(rowHeight, size.y);
                widest = Mathf.Max(widest, x - Spacing.x);
            }

            var height = y + rowHeight + Padding.bottom;
            if (_useFitWidth) RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Min(_fitWidth, widest + Padding.right));
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            gameObject.EnsureComponent<LayoutElement>().preferredHeight = height;

            if (Mathf.Approximately(height, _height)) return;
            _height = height;
            OnHeightChanged?.Invoke(height);
        }
    }
}
