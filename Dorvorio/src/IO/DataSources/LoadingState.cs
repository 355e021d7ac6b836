namespace Dorvorio.IO.DataSources
{
    /// <summary>
    /// Load state of one sub-layer. The order matters: NotLoaded is zero, every state above it
    /// counts as loaded, and a disposed layer drops below it to NotInitialized.
    /// </summary>
    public enum LoadingState
    {
        NotInitialized = -1,
        NotLoaded = 0,
        Loading,
        Loaded
    }
}
