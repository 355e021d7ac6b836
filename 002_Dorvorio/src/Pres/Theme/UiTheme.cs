namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// The scene's themes by index in its theme list: the first is dark, the second light.
    /// </summary>
    public enum UiTheme
    {
        Dark = 0,
        Light = 1
    }
}
