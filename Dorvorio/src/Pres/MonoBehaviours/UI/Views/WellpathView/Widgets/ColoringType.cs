/*
 * Widget coloring modes; the name matches the WellpathView ColoringType, which has different
 * members.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Widgets
{
    public enum ColoringType
    {
        None,
        Depth,
        WelltopSource
    }
}
