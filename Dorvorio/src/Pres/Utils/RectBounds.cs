/*
 * Holds a rectangle as four edge values, with Height as Top minus Bottom and corners pairing one
 * horizontal and one vertical edge. Constructors accept corners, a Unity Rect or a JSON transfer
 * object. Conversions lead back to Rect and RectOffset, and Combined merges many bounds into one
 * enclosing them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    [Serializable]
    public struct RectBounds : IEquatable<RectBounds>
    {
        public float Top;
        public float Left;
        public float Bottom;
        public float Right;

        public Vector2 LeftTop => new Vector2(Left, Top);
        public Vector2 LeftBottom => new Vector2(Left, Bottom);
        public Vector2 RightBottom => new Vector2(Right, Bottom);
        public Vector2 RightTop => new Vector2(Right, Top);
        public Vector2 Center => VectorExtensions.Center(LeftTop, RightBottom);
        public float Width => Right - Left;
        public float Height => Top - Bottom;
        public Vector2 Size => new Vector2(Width, Height);

        /// <summary>
        /// All four edges share the same value, giving zero size at (value, value); Zero uses 0.
        /// </summary>
        public RectBounds(float value) : this(Vector2.one * value, Vector2.one * value) {}

        public RectBounds(Vector2 leftBottom, Vector2 rightTop) 
			: this(rightTop.y, leftBottom.x, leftBottom.y, rightTop.x) {}

        /// <summary>
        /// Top takes rect.yMin and Bottom takes rect.yMax. A Rect at y 0 with height 5 gives Top 0,
        /// Bottom 5 and Height -5.
        /// </summary>
        public RectBounds(Rect rect)
			: this(rect.yMin, rect.xMin, rect.yMax, rect.xMax) {}

        public RectBounds(Dorvorio.Shared.Models.Internal.InfoPanels.RectBoundsJson dto)
	        : this(dto.Top, dto.Left, dto.Bottom, dto.Right) {}

        public RectBounds(float top, float left, float bottom, float right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public static RectBounds Zero => new RectBounds(0);

        public Rect ToRect()
        {
            return new Rect(Left, Top, Width, Height);
        }

        public RectOffset ToRectOffset()
        {
            // Casting to int truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            // RectOffset takes the values as left, right, top, bottom.
            return new RectOffset((int)Left, (int)Right, (int)Top, (int)Bottom);
        }

        public static implicit operator RectOffset(RectBounds rb) => rb.ToRectOffset();

        public override string ToString()
        {
            return $"(Top: {Top}, Bottom: {Bottom}, Left: {Left}, Right: {Right})";
        }

        public bool Equals(RectBounds other)
        {
            // float.Equals treats NaN as equal to NaN, so bounds with NaN edges still equal
            // themselves, consistent with GetHashCode.
            return Top.Equals(other.Top) && Left.Equals(other.Left) && Bottom.Equals(other.Bottom) && Right.Equals(other.Right);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is RectBounds && Equals((RectBounds) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before each XOR makes field order affect the hash; unchecked
                // lets the product wrap.
                var hashCode = Top.GetHashCode();
                hashCode = (hashCode * 397) ^ Left.GetHashCode();
                hashCode = (hashCode * 397) ^ Bottom.GetHashCode();
                hashCode = (hashCode * 397) ^ Right.GetHashCode();
                return hashCode;
            }
        }
    }

    public static class RectBoundsExtensions
    {
        public static RectBounds GetCombinedRectBounds(this IEnumerable<RectTransform> rectTrs)
        {
            return rectTrs.Select(rt => rt.GetRectBounds()).Combined();
        }

        public static RectBounds Combined(this IEnumerable<RectBounds> rectBounds)
        {
	        // Opposite infinities let the first bounds replace every edge. An empty sequence
	        // returns them unchanged: Top negative infinity and Left positive infinity.
	        var top = float.NegativeInfinity;
	        var left = float.PositiveInfinity;
	        var bottom = float.PositiveInfinity;
	        var right = float.NegativeInfinity;

	        foreach (var rb in rectBounds)
	        {
		        top = Mathf.Max(rb.Top, top);
		        left = Mathf.Min(rb.Left, left);
		        bottom = Mathf.Min(rb.Bottom, bottom);
		        right = Mathf.Max(rb.Right, right);
	        }

	        return new RectBounds(top, left, bottom, right);
        }
    }
}
