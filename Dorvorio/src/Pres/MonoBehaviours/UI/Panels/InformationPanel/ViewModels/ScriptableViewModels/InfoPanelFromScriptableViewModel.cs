using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.Generic;
using Dorvorio.Shared.Models.Internal.InfoPanels;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.ScriptableViewModels
{
    /// <summary>
    /// The info panel content of an asset view model: its rows become one "General" text list
    /// tab, with the image when the asset names one. A label given twice keeps its last value.
    /// </summary>
    public class InfoPanelFromScriptableViewModel : GenericInfoPanelViewModel
    {
        public InfoPanelFromScriptableViewModel(ScriptableInfoPanelViewModel viewModel)
            : base(viewModel.Name, viewModel.DataType, new[] { GeneralTab(viewModel) })
        {
        }

        private static IInfoPanelTab GeneralTab(ScriptableInfoPanelViewModel viewModel)
        {
            var content = new Dictionary<string, string>();
            foreach (var row in viewModel.Rows ?? new ScriptableInfoPanelViewModel.Row[0])
            {
                content[row.Label ?? ""] = row.Value;
            }

            if (string.IsNullOrEmpty(viewModel.ImageUrl))
            {
                return new SerializableTextListTabViewModel("General", content);
            }

            return new SerializableTextListAndImageTabViewModel("General", content, viewModel.ImageUrl);
        }
    }
}
