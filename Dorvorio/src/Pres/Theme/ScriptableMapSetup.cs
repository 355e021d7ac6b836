using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.Theme
{
    /// <summary>
    /// Map setup asset: a named pair of Mapbox styles for the main map and the minimap, and the
    /// background colour shown behind the tiles. The content id is kept as text, since Unity does
    /// not serialize Guids. Read through MapSetup.
    /// </summary>
    [CreateAssetMenu(menuName = "Dorrevia/Theme/Map Setup")]
    public class ScriptableMapSetup : ScriptableObject
    {
        [SerializeField] private string _contentId;
        [SerializeField] private string _mapName;
        [SerializeField] private string _mainMapImageSource;
        [SerializeField] private string _minimapImageSource;
        [SerializeField] private Color _mapBackgroundColor = ColorTools.FromHex("10161E");

        public string ContentId => _contentId;
        public string MapName => _mapName;
        public string MainMapImageSource => _mainMapImageSource;
        public string MinimapImageSource => _minimapImageSource;
        public Color MapBackgroundColor => _mapBackgroundColor;
    }
}
