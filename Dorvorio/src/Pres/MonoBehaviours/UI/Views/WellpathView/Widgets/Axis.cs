/*
 * Axis identifiers X and Y.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public enum Axis
    {
        X,
        Y
    }
}
