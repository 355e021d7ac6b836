/*
 * Content layouts an info panel tab can take, where TextListAndImage is the default zero value.
 */
namespace Dorvorio.Shared.Models.Internal.InfoPanels
{
    public enum InfoPanelTabType
    {
        TextListAndImage,
        TextList,
        ImageOnly,
        ImageGallery,
        BarGraph,
        PieGraph,
        TaskList,
        Description
    }
}
