/*
 * Kinds of slide metadata; None is 0 and so the default.
 */
namespace Dorvorio.Pres.Presentations
{
    public enum SlideMetaType
    {
        None,
        Image,
        Navigation,
        Filter,
        UiLayout,
        UiWidgets,
        LayerSettings,
        SurfaceSettings
    }
}
