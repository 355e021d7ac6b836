namespace Dorvorio.IO.DataSources
{
    /// <summary>
    /// Load state of a whole data source (or content). Initial is zero, so any state above it means
    /// loading was asked for at least once.
    /// </summary>
    public enum ContentLoadingState
    {
        Initial = 0,
        Queued,
        Loading,
        Loaded,
        Unloaded
    }
}
