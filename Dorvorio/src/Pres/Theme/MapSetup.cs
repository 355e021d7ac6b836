using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// A map setup the user can pick for the 2D map and the globe: the Mapbox styles of the main
    /// map and the minimap, and the background colour behind the tiles. Setups are told apart by
    /// ContentId. They come from the scene's setup assets, or as JSON from the cloud.
    /// </summary>
    public class MapSetup
    {
        public Guid ContentId { get; }
        public string MapName { get; }
        public string MainMapImageSource { get; }
        public string MinimapImageSource { get; }
        public Color MapBackgroundColor { get; }

        [JsonConstructor]
        public MapSetup(Guid contentId, string mapName, string mainMapImageSource, string minimapImageSource,
            Color mapBackgroundColor)
        {
            ContentId = contentId;
            MapName = mapName;
            MainMapImageSource = mainMapImageSource;
            MinimapImageSource = minimapImageSource;
            MapBackgroundColor = mapBackgroundColor;
        }

        /// <summary>
        /// An asset without a valid id gets Guid.Empty, the id MapManager reads as the theme's
        /// default.
        /// </summary>
        public MapSetup(ScriptableMapSetup setup)
            : this(Guid.TryParse(setup.ContentId, out var id) ? id : Guid.Empty, setup.MapName,
                setup.MainMapImageSource, setup.MinimapImageSource, setup.MapBackgroundColor)
        {
        }
    }
}
