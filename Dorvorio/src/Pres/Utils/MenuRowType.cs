namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// The kind of a menu row, which decides how OptionItem draws it and what a click does.
    /// </summary>
    public enum MenuRowType
    {
        Text,
        Action,
        ToggleAction,
        SubMenu,
        Spacing,
        OpenUrlAction
    }
}
