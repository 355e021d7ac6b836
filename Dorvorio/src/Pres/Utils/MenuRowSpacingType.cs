namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Space leaves an empty gap; SeparatorLine draws a line in the gap.
    /// </summary>
    public enum MenuRowSpacingType
    {
        Space,
        SeparatorLine
    }
}
