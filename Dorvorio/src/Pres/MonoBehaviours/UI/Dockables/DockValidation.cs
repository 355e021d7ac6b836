using Dorvorio.Core.Util;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// Result of testing a drop of a dragged block on a docked block: whether a side is hovered
    /// (IsActive), whether the block fits there (IsValid), and the block and side it would dock to.
    /// </summary>
    public struct DockValidation
    {
        public static DockValidation None => default;

        public bool IsActive;
        public bool IsValid;
        public CornerAlignment Alignment;
        public UiBlock Section;
    }
}
