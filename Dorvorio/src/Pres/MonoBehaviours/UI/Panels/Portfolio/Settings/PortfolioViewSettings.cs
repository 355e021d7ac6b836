using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings
{
    /// <summary>
    /// What a saved scenario restores in the portfolio view: the assets, the hierarchy state and
    /// the ownership choice.
    /// </summary>
    public class PortfolioViewSettings
    {
        public IMapObjectIdentifier[] Assets { get; }
        public HierarchySettings Hierarchy { get; }
        public OwnershipSettings Ownership { get; }

        public PortfolioViewSettings(IMapObjectIdentifier[] assets, HierarchySettings hierarchy, OwnershipSettings ownership)
        {
            Assets = assets;
            Hierarchy = hierarchy;
            Ownership = ownership;
        }
    }
}
