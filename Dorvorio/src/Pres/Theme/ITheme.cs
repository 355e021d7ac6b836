namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// A theme the user can activate: the interface's style and the map's style, and its index in
    /// the scene's theme list (see UiTheme).
    /// </summary>
    public interface ITheme
    {
        IUiStyle UiStyle { get; }
        IMapStyle MapStyle { get; }
        int Index { get; }
    }
}
