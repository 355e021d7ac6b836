/*
 * Selection modes, ranging from none through single and single-or-none to multiple.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput
{
    public enum SelectionType
    {
        None,
        Single,
        SingleAndNone,
        Multiple
    }
}
