namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// The colour sets a selectable can take from the theme. Several names give the same set:
    /// Regular, Normal, Default, Main and Off are the plain state, and Active, On, Selected and
    /// Highlight the active one.
    /// </summary>
    public enum SelectableStyle
    {
        Standard,
        Regular,
        Normal,
        Default,
        Main,
        Dark,
        Icon,
        ListItem,
        Active,
        Selected,
        Highlight,
        On,
        Off,
        InvalidLink
    }
}
