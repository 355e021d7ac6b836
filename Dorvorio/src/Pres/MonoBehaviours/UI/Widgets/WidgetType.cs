namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets
{
    /// <summary>
    /// The kinds of dockable UI, each listed under the menu-bar menu of the same name.
    /// </summary>
    public enum WidgetType
    {
        Widgets
    }
}
