using Dorvorio.Shared.Models.Internal.InfoPanels;

namespace Dorvorio.Shared.Models.API.Content
{
    /// <summary>
    /// Reply of the info-panel search for one content item.
    /// </summary>
    public class GetInfoPanelFromCosmosModel
    {
        public InfoPanelViewModelDto[] result { get; set; }
    }
}
