using Dorvorio.Core.Util;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// Where one main panel was when it was last closed: docked on a side of the empty space with a
    /// span, or floating with a position and size.
    /// </summary>
    public class IndividualLayoutSetting
    {
        public bool IsDocked { get; set; }
        /// <summary>
        /// The side of the panel that faces the empty space; only used while docked.
        /// </summary>
        public Alignment EmptySpaceAlignment { get; set; }
        /// <summary>
        /// Pixels along the dock group's axis; only used while docked.
        /// </summary>
        public float DockedSize { get; set; }
        public UiFreeMovingRef.Settings FreeMovingSetting { get; set; }
    }
}
