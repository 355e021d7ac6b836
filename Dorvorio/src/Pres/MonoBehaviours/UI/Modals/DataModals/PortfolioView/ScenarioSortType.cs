/*
 * Scenario sort keys: name, creation date and author.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public enum ScenarioSortType
    {
        Name,
        DateCreated,
        Author
    }
}
