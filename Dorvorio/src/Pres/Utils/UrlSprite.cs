using System;
using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;
using Resolution = Dorvorio.Pres.MonoBehaviours.UI.Popups.Resolution;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// The image behind a URL, downloaded when first asked for: as a server-made thumbnail of the
    /// asked resolution, or as the whole file. A higher resolution than the one held downloads
    /// again; OnUpdated gets every new sprite.
    /// </summary>
    public class UrlSprite : IDisposable
    {
        public enum LoadType
        {
            Thumbnail,
            Content
        }

        public string Url { get; }
        public LoadType DownloadType { get; set; } = LoadType.Thumbnail;
        public Sprite Sprite { get; private set; }
        public Resolution CurrentMaxResolution { get; private set; } = Resolution.Thumbnail;
        public bool IsLoading { get; private set; }
        public Action<Sprite> OnUpdated;

        private bool _disposed;

        public UrlSprite(string url)
        {
            Url = url;
        }

        public void GetSprite(Action<Sprite> onSuccess, Resolution resolution)
        {
            if (Sprite != null && (DownloadType == LoadType.Content || resolution <= CurrentMaxResolution))
            {
                onSuccess?.Invoke(Sprite);
                return;
            }

            if (string.IsNullOrEmpty(Url)) return;

            IsLoading = true;
            void OnLoaded(Sprite sprite)
            {
                IsLoading = false;
                if (_disposed) return;
                CurrentMaxResolution = DownloadType == LoadType.Content ? Resolution.High : resolution;
                UpdateSprite(sprite);
                onSuccess?.Invoke(sprite);
            }

            void OnFailed() => IsLoading = false;

            if (DownloadType == LoadType.Content)
                Singleton<DataManager>.Instance.GetResourceFromUrlAsSprite(Url, OnLoaded, OnFailed, false);
            else
                Singleton<DataManager>.Instance.GetThumbnailFromUrlAsSprite(Url, OnLoaded, OnFailed, Pixels(resolution));
        }

        private static int Pixels(Resolution resolution)
        {
            switch (resolution)
            {
                case Resolution.Thumbnail: return 128;
                case Resolution.Low: return 256;
                case Resolution.Medium: return 1024;
                default: return 2048;
            }
        }

        public void UpdateSprite(Sprite sprite)
        {
            Sprite = sprite;
            OnUpdated?.Invoke(sprite);
        }

        /// <summary>
        /// Drops the listeners and ignores a download still on its way.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            OnUpdated = null;
            Sprite = null;
        }
    }
}
