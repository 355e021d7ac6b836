using System.Collections.Generic;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    /// <summary>
    /// The saved state of the portfolio hierarchy: the top-level items of each grouping.
    /// </summary>
    public class HierarchySettings
    {
        public Dictionary<HierarchyType, HierarchyItemSettings[]> Hierarchy { get; }

        public HierarchySettings(Dictionary<HierarchyType, HierarchyItemSettings[]> hierarchy)
        {
            Hierarchy = hierarchy;
        }
    }
}
