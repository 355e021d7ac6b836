using Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// Stored form of one block of the docked layout: what the block is, the parameters it needs to
    /// rebuild its content, its span along the parent group's axis and, for a group, its children in
    /// layout order.
    /// </summary>
    public class UiSectionRef
    {
        public UiManager.UiSectionRef Type { get; set; }
        public string[] Params { get; set; }
        /// <summary>
        /// An anchor fraction of the parent group while the group holds no empty space, otherwise
        /// pixels; see DockGroup.SectionRefChildren.
        /// </summary>
        public float Size { get; set; }
        public UiSectionRef[] Children { get; set; }

        public UiSectionRef()
        {
        }

        public UiSectionRef(UiManager.UiSectionRef type, string[] parameters, float size, UiSectionRef[] children)
        {
            Type = type;
            Params = parameters ?? new string[0];
            Size = size;
            Children = children ?? new UiSectionRef[0];
        }
    }
}
