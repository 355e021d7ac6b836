namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// A saved filter state.
    /// </summary>
    public interface IFilterSetting
    {
    }
}
