/*
 * A named info panel tab tagged with one InfoPanelTabType value.
 */
namespace Dorvorio.Shared.Models.Internal.InfoPanels
{
    public interface IInfoPanelTab
    {
        string Name { get; }
        InfoPanelTabType TabType { get; }
    }
}
