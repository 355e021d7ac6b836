namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// Kind of filter, which decides the model class and the controller prefab shown for it.
    /// </summary>
    public enum FilterType
    {
        Boolean,
        List,
        Range,
        Spatial,
        CuttingsRange,
        Advanced,
        Custom
    }
}
