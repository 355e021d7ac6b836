using System;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using UnityEngine;
using Resolution = Dorvorio.Pres.MonoBehaviours.UI.Popups.Resolution;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Loads the images of a list of URLs, one UrlSprite each, and reports every image as it
    /// arrives with its URL and index.
    /// </summary>
    public class ImageCollectionLoader : IDisposable
    {
        private readonly string[] _urls;
        private readonly UrlSprite[] _sprites;
        private readonly bool[] _loaded;

        public Action<string, Sprite, int> OnImageLoaded;

        public int Count => _urls.Length;
        public bool AllLoaded => Array.TrueForAll(_loaded, loaded => loaded);

        public ImageCollectionLoader(string[] urls, UrlSprite.LoadType loadType)
        {
            _urls = urls;
            _loaded = new bool[urls.Length];
            _sprites = new UrlSprite[urls.Length];
            for (var i = 0; i < urls.Length; i++)
            {
                _sprites[i] = new UrlSprite(urls[i]);
                _sprites[i].DownloadType = loadType;
            }
        }

        public void LoadAll(Resolution resolution)
        {
            for (var i = 0; i < _urls.Length; i++)
            {
                Load(i, resolution);
            }
        }

        /// <summary>
        /// Asks for the image at the index; the callback and OnImageLoaded get it once it is there.
        /// </summary>
        public void Load(int index, Resolution resolution, Action<Sprite> onLoaded = null)
        {
            _sprites[index].GetSprite(sprite =>
            {
                _loaded[index] = true;
                onLoaded?.Invoke(sprite);
                OnImageLoaded?.Invoke(_urls[index], sprite, index);
            }, resolution);
        }

        public bool TryGetUrlSprite(string url, out UrlSprite urlSprite)
        {
            var index = Array.IndexOf(_urls, url);
            urlSprite = index >= 0 ? _sprites[index] : null;
            return urlSprite != null;
        }

        public void Dispose()
        {
            foreach (var sprite in _sprites)
            {
                sprite.Dispose();
            }
        }
    }
}
