namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// Generation of the filter definition: built-in (legacy) filters, the old advanced filters,
    /// user-made custom filters and date-time filters.
    /// </summary>
    public enum FilterVersion
    {
        Legacy,
        OldAdvanced,
        NewCustom,
        DateTime
    }
}
