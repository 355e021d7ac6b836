using System.Linq;
using Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// A whole panel layout: the tree of the docked panels root and the panels floating outside
    /// it. UiManager.BuildLayout rebuilds the UI from one.
    /// </summary>
    public class UiLayoutSettings
    {
        public UiSectionRef DockedLayout { get; set; }
        public UiFreeMovingRef[] FreeMovingPanels { get; set; }

        public UiLayoutSettings()
        {
        }

        public UiLayoutSettings(UiSectionRef dockedLayout, UiFreeMovingRef[] freeMovingPanels)
        {
            DockedLayout = dockedLayout;
            FreeMovingPanels = freeMovingPanels ?? new UiFreeMovingRef[0];
        }

        /// <summary>
        /// No panels: the docked root holds only the empty space.
        /// </summary>
        public static UiLayoutSettings Default => new UiLayoutSettings(
            new UiSectionRef(UiManager.UiSectionRef.Group, null, 1f,
                new[] { new UiSectionRef(UiManager.UiSectionRef.Empty, null, 1f, null) }),
            new UiFreeMovingRef[0]);

        /// <summary>
        /// The layout on screen now: the docked tree and every open floating panel.
        /// </summary>
        public static UiLayoutSettings Current
        {
            get
            {
                var root = UiManager.Instance.Canvases.MainCanvas.DockedPanelsRoot;
                var freePanels = UiPanel.Instances
                    .Where(p => p != null && p.IsOpen && !p.IsDocked)
                    .Select(p => p.GetFreeMovingSetting())
                    .ToArray();
                return new UiLayoutSettings(root.SectionSetting(true), freePanels);
            }
        }
    }
}
