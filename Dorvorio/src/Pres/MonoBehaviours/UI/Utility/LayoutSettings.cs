/*
 * Holds padding, spacing, child control, child force and alignment options for a horizontal or
 * vertical layout, fixed at construction. In the nullable options, null means the caller gave no
 * value. The constructor stores null as it is, so each reader must check HasValue before applying
 * a value.
 */
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    public class LayoutSettings
    {
        public RectOffset Padding { get; }
        public float? Spacing { get; }
        
        public bool? ChildControlsWidth { get; }
        public bool? ChildControlsHeight { get; }

        public bool? ChildForceWidth { get; }
        public bool? ChildForceHeight { get; }

        public TextAnchor ChildAlignment { get; }
        
        public LayoutSettings(RectOffset padding,
            float? spacing = null,
            bool? childControlsWidth = null,
            bool? childControlsHeight = null,
            bool? childForceWidth = null, 
            bool? childForceHeight = null,
            TextAnchor childAlignment = TextAnchor.UpperLeft)
        {
            // A null padding becomes a zero RectOffset, so Padding is never null, unlike the
            // nullable options below.
            Padding = padding ?? new RectOffset(0, 0, 0, 0);
            Spacing = spacing;

            ChildControlsHeight = childControlsHeight;
            ChildControlsWidth = childControlsWidth;

            ChildForceWidth = childForceWidth;
            ChildForceHeight = childForceHeight;

            ChildAlignment = childAlignment;
        }
    }
}
