namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// A saved filter state; IsActive tells whether the filter was switched on.
    /// </summary>
    public interface IFilterSetting
    {
        bool IsActive { get; }
    }
}
