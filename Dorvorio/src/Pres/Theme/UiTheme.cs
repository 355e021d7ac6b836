namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// The scene's themes by index in its theme list: the second is light.
    /// </summary>
    public enum UiTheme
    {
        Light = 1
    }
}
