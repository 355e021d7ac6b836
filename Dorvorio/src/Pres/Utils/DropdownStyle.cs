namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// The two looks of buttons and dropdowns: Regular on panel backgrounds, Secondary darker,
    /// for controls on a lighter row or widget.
    /// </summary>
    public enum DropdownStyle
    {
        Regular,
        Secondary
    }
}
