namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// The kinds of text the theme styles; each has its own font and size in the theme's text
    /// styling.
    /// </summary>
    public enum TextType
    {
        Regular,
        Menu,
        TinyLabel,
        SmallLabel,
        Header2,
        Header3
    }
}
