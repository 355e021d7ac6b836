using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.InfoPanels;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.Generic
{
    /// <summary>
    /// The stored content of an info panel: its name, the data type it describes and its tabs.
    /// </summary>
    public class GenericInfoPanelViewModel
    {
        public string Name { get; }
        public DataType DataType { get; }
        public IInfoPanelTab[] Tabs { get; }

        public GenericInfoPanelViewModel(string name, DataType dataType, IInfoPanelTab[] tabs)
        {
            Name = name;
            DataType = dataType;
            Tabs = tabs ?? new IInfoPanelTab[0];
        }
    }
}
