/*
 * Holds one fixed set of GridLayoutGroup options: padding, cell size, spacing, start corner and
 * axis, child alignment, and a row or column constraint with its count. Only padding, cell size
 * and spacing must be passed; the rest default to a flexible constraint of one, an upper-left
 * start corner, a horizontal start axis and upper-left alignment. Every property is get-only, so
 * the values cannot change after construction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    public class GridLayoutSettings
    {
        public RectOffset Padding { get; }
        public Vector2 CellSize { get; }
        public Vector2 Spacing { get; }
        public GridLayoutGroup.Corner StartCorner { get; }
        public GridLayoutGroup.Axis StartAxis { get; }
        public TextAnchor ChildAlignment { get; }
        public GridLayoutGroup.Constraint Constraint { get; }
        public int ConstraintCount { get; }
                
        public GridLayoutSettings(RectOffset padding,
            Vector2 cellSize,
            Vector2 spacing,
            GridLayoutGroup.Constraint constraint = GridLayoutGroup.Constraint.Flexible,
            int constraintCount = 1,
            GridLayoutGroup.Corner startCorner = GridLayoutGroup.Corner.UpperLeft,
            GridLayoutGroup.Axis startAxis = GridLayoutGroup.Axis.Horizontal,
            TextAnchor childAlignment = TextAnchor.UpperLeft)
        {
            // A null padding becomes a zero RectOffset, so Padding is never null.
            Padding = padding ?? new RectOffset(0, 0, 0, 0);
            CellSize = cellSize;
            Spacing = spacing;
            StartCorner = startCorner;
            StartAxis = startAxis;
            ChildAlignment = childAlignment;
            Constraint = constraint;
            // The count is stored even for a Flexible constraint, where a grid layout does not use
            // it.
            ConstraintCount = constraintCount;
        }

    }
}
