/*
 * Selection widget for one plot item type that wraps a UiWidget and is bound to an
 * ISelectionTarget through AssignTarget.
 */
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public interface ISelectionWidget
    {
        PlotItemType ItemType { get; }
        UiWidget Widget { get; }

        void AssignTarget(ISelectionTarget target);
    }
}
