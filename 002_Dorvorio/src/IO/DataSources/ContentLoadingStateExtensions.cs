namespace Dorvorio.IO.DataSources
{
    public static class ContentLoadingStateExtensions
    {
        /// <summary>
        /// The sub-layer view of a source state: a source that was never loaded or was unloaded is
        /// NotInitialized, a queued or loading source is Loading.
        /// </summary>
        public static LoadingState LoadingState(this ContentLoadingState state)
        {
            switch (state)
            {
                case ContentLoadingState.Queued:
                case ContentLoadingState.Loading:
                    return DataSources.LoadingState.Loading;
                case ContentLoadingState.Loaded:
                    return DataSources.LoadingState.Loaded;
                default:
                    return DataSources.LoadingState.NotInitialized;
            }
        }
    }
}
