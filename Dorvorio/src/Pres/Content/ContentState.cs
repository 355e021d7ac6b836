/*
 * Gathers the loading flags and progress of one content into watchables and forwards their changes
 * as callbacks. HasContent, IsBusy and Loading changes raise both OnAnyChange and OnStateChange.
 * Download progress raises only OnAnyChange. Changes to Loading also raise static callbacks that
 * are shared by every instance.
 */
using System;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.DataSources;

namespace Dorvorio.Pres.Content
{
    public class ContentState
    {
        public readonly BoolWatchable HasContent = new BoolWatchable();
        public readonly BoolWatchable IsBusy = new BoolWatchable();
        public readonly SWatchable<ContentLoadingState> Loading = new SWatchable<ContentLoadingState>();
        public readonly SWatchable<LoadingProgress> DownloadProgress = new SWatchable<LoadingProgress>();

        public Action<ContentState> OnAnyChange;
        public Action<ContentState> OnStateChange;

        /// <summary>
        /// Static, so one subscriber hears every ContentState instance that reaches Loaded or
        /// Unloaded.
        /// </summary>
        public static Action OnAnyContentLoaded;
        public static Action OnAnyContentUnloaded;

        public ContentState()
        {
            // DownloadProgress is left out of this loop so that progress ticks do not count as
            // state changes.
            foreach (var watchable in new IWatchable[] { HasContent, IsBusy, Loading })
            {
                watchable.OnValueChanged += () => OnAnyChange?.Invoke(this);
                watchable.OnValueChanged += () => OnStateChange?.Invoke(this);
            }

            DownloadProgress.OnValueChanged += () => OnAnyChange?.Invoke(this);

            // This handler passes the instance to the static checker, because the shared callbacks
            // carry no reference to which content changed.
            Loading.OnValueChanged += () => CheckForAnyChanges(this);
        }

        private static void CheckForAnyChanges(ContentState state)
        {
            // Only Unloaded and Loaded raise the shared callbacks. Every other loading state is
            // ignored here.
            switch (state.Loading.Value)
            {
                case ContentLoadingState.Unloaded:
                    OnAnyContentUnloaded?.Invoke();
                    break;
                case ContentLoadingState.Loaded:
                    OnAnyContentLoaded?.Invoke();
                    break;
            }
        }

        public override string ToString()
        {
            return $"{Loading}, \n" +
                   $"download percent: {DownloadProgress.Value.Percent}, \n" +
                   $"has content: {HasContent}, \n" +
                   $"is busy: {IsBusy}";
        }
    }
}
