using System;
using Dorvorio.Pres.MapObjects.Tags;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    /// <summary>
    /// The saved state of one hierarchy item and its children. The Is flags tell which kind of
    /// item it is, and so whether AssetId or ProfileOrSetId identifies it.
    /// </summary>
    public class HierarchyItemSettings
    {
        public bool IsActive;
        public bool IsExpanded;
        public bool IsAsset;
        public bool IsProfileSet;
        public bool IsProfile;
        public MapObjectIdentifier AssetId;
        public Guid ProfileOrSetId;
        public float RiskingPercentage;
        public HierarchyItemSettings[] ChildrenSettings;
    }
}
