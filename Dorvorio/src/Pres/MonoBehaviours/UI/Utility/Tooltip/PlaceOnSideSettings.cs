using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip
{
    /// <summary>
    /// How PlaceOnSide sets a box beside its target: the gap between them, and an optional arrow
    /// in the gap that points at the target.
    /// </summary>
    public class PlaceOnSideSettings
    {
        public float Spacing = TooltipExtensions.StandardSpacing;
        public RectTransform Arrow;
    }
}
