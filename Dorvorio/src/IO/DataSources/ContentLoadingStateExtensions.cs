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

        /// <summary>
        /// The content view of a sub-layer state: a layer that is not (or no longer) loaded is
        /// Unloaded.
        /// </summary>
        public static ContentLoadingState GetContentLoadingState(this LoadingState state)
        {
            switch (state)
            {
                case DataSources.LoadingState.Loading:
                    return ContentLoadingState.Loading;
                case DataSources.LoadingState.Loaded:
                    return ContentLoadingState.Loaded;
                default:
                    return ContentLoadingState.Unloaded;
            }
        }
    }
}
