namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// A named yes/no condition read on demand, such as whether an object passes a filter.
    /// </summary>
    public interface IBoolReference
    {
    }
}
