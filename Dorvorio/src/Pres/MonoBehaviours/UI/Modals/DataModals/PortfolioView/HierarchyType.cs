/*
 * Portfolio hierarchy levels: asset or profile set.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public enum HierarchyType
    {
        Asset,
        ProfileSet
    }
}
