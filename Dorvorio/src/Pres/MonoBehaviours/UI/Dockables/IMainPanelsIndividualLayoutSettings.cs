/*
 * Holds one settable IndividualLayoutSetting for each main panel: layers, inspector, filters,
 * presentation, strat filter, attribute table and tags.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    public interface IMainPanelsIndividualLayoutSettings
    {
        IndividualLayoutSetting Layers { get; set; }
        IndividualLayoutSetting Inspector { get; set; }
        IndividualLayoutSetting Filters { get; set; }
        IndividualLayoutSetting Presentation { get; set; }
        IndividualLayoutSetting StratFilter { get; set; }
        IndividualLayoutSetting AttributeTable { get; set; }
        IndividualLayoutSetting Tags { get; set; }
    }
}
