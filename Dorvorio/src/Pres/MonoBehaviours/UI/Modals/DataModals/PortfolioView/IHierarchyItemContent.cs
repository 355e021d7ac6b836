/*
 * Hierarchy item content that reports whether it has valid data.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public interface IHierarchyItemContent
    {
        bool HasDataAndIsValid { get; }
    }
}
