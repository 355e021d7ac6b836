/*
 * Selectable list item for mineral input that also accepts a UI theme.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets.Mineralogy
{
    public interface IMineralInput: IListItemSelectable
    {
        void SetTheme(Theme.IUiStyle style);
    }
}
