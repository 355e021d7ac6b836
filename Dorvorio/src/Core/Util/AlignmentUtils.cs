using System;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Core.Util
{
    /// <summary>
    /// Conversions between edges (Alignment), edges and corners (CornerAlignment) and axes.
    /// </summary>
    public static class AlignmentUtils
    {
        /// <summary>
        /// The four edges, without None.
        /// </summary>
        public static readonly Alignment[] AlignmentEdges = { Alignment.Top, Alignment.Bottom, Alignment.Left, Alignment.Right };

        public static bool IsCorner(CornerAlignment alignment) =>
            alignment is CornerAlignment.TopLeft or CornerAlignment.TopRight or CornerAlignment.BottomLeft or CornerAlignment.BottomRight;

        public static Alignment Opposite(this Alignment alignment) => alignment switch
        {
            Alignment.Top => Alignment.Bottom,
            Alignment.Bottom => Alignment.Top,
            Alignment.Left => Alignment.Right,
            Alignment.Right => Alignment.Left,
            _ => Alignment.None
        };

        public static CornerAlignment Opposite(this CornerAlignment alignment) => alignment switch
        {
            CornerAlignment.Top => CornerAlignment.Bottom,
            CornerAlignment.Bottom => CornerAlignment.Top,
            CornerAlignment.Left => CornerAlignment.Right,
            CornerAlignment.Right => CornerAlignment.Left,
            CornerAlignment.TopLeft => CornerAlignment.BottomRight,
            CornerAlignment.TopRight => CornerAlignment.BottomLeft,
            CornerAlignment.BottomLeft => CornerAlignment.TopRight,
            CornerAlignment.BottomRight => CornerAlignment.TopLeft,
            _ => CornerAlignment.None
        };

        public static AlignmentAxis Opposite(this AlignmentAxis axis) =>
            axis == AlignmentAxis.Horizontal ? AlignmentAxis.Vertical : AlignmentAxis.Horizontal;

        /// <summary>
        /// Left and right lie along the horizontal axis, top and bottom along the vertical one.
        /// </summary>
        public static AlignmentAxis GetAxis(this Alignment alignment) => alignment switch
        {
            Alignment.Left or Alignment.Right => AlignmentAxis.Horizontal,
            Alignment.Top or Alignment.Bottom => AlignmentAxis.Vertical,
            _ => throw new ArgumentOutOfRangeException(nameof(alignment), alignment, null)
        };

        public static CornerAlignment GetCornerAlignment(this Alignment alignment) => alignment switch
        {
            Alignment.Top => CornerAlignment.Top,
            Alignment.Bottom => CornerAlignment.Bottom,
            Alignment.Left => CornerAlignment.Left,
            Alignment.Right => CornerAlignment.Right,
            _ => CornerAlignment.None
        };

        /// <summary>
        /// The edge of an edge alignment; corners and None give None.
        /// </summary>
        public static Alignment GetAlignment(this CornerAlignment alignment) => alignment switch
        {
            CornerAlignment.Top => Alignment.Top,
            CornerAlignment.Bottom => Alignment.Bottom,
            CornerAlignment.Left => Alignment.Left,
            CornerAlignment.Right => Alignment.Right,
            _ => Alignment.None
        };

        /// <summary>
        /// True for exactly one vertical and one horizontal edge, which together name a corner.
        /// </summary>
        public static bool IsValidCorner(this Alignment[] alignments)
        {
            if (alignments == null || alignments.Length != 2 || alignments.Contains(Alignment.None)) return false;
            return alignments[0].GetAxis() != alignments[1].GetAxis();
        }

        /// <summary>
        /// The corner two edges meet in, in any order; anything that is not a valid corner gives
        /// None.
        /// </summary>
        public static CornerAlignment GetCornerAlignment(this Alignment[] alignments)
        {
            if (!alignments.IsValidCorner()) return CornerAlignment.None;
            var top = alignments.Contains(Alignment.Top);
            var left = alignments.Contains(Alignment.Left);
            if (top) return left ? CornerAlignment.TopLeft : CornerAlignment.TopRight;
            return left ? CornerAlignment.BottomLeft : CornerAlignment.BottomRight;
        }

        /// <summary>
        /// Direction towards the edge or corner, e.g. (-1, 1) for TopLeft; None gives zero.
        /// </summary>
        public static Vector2 Vector(this CornerAlignment alignment) => alignment switch
        {
            CornerAlignment.Top => Vector2.up,
            CornerAlignment.Bottom => Vector2.down,
            CornerAlignment.Left => Vector2.left,
            CornerAlignment.Right => Vector2.right,
            CornerAlignment.TopLeft => new Vector2(-1, 1),
            CornerAlignment.TopRight => Vector2.one,
            CornerAlignment.BottomLeft => -Vector2.one,
            CornerAlignment.BottomRight => new Vector2(1, -1),
            _ => Vector2.zero
        };
    }
}
