namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    /// <summary>
    /// The ownership source and the companies selected in it, as saved with a scenario.
    /// </summary>
    public class OwnershipSettings
    {
        public string SelectedSource { get; }
        public string[] SelectedCompanies { get; }

        public OwnershipSettings(string selectedSource, string[] selectedCompanies)
        {
            SelectedSource = selectedSource;
            SelectedCompanies = selectedCompanies;
        }
    }
}
