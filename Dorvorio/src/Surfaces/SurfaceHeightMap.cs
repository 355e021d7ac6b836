using UnityEngine;

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// The textures a surface is drawn with: its height map, its hillshade, and an outline mask
    /// that is opaque where the height map has data.
    /// </summary>
    public class SurfaceHeightMap
    {
        private readonly SurfaceClient _surface;
        private Texture2D _outline;
        private Texture2D _outlineSource;

        public SurfaceHeightMap(SurfaceClient surface)
        {
            _surface = surface;
        }

        public Texture2D GetHeightMapTexture2D() => _surface.GetHeightmapTexture();

        public Texture2D GetHillshadeTexture2D() => _surface.GetHillshadeTexture();

        /// <summary>
        /// Made from the height map's alpha, again whenever the height map is replaced.
        /// </summary>
        public Texture2D GetOutlineMapTexture2D()
        {
            var heightMap = GetHeightMapTexture2D();
            if (heightMap == null) return null;
            if (_outline != null && _outlineSource == heightMap) return _outline;

            var pixels = heightMap.GetPixels(0, 0, heightMap.width, heightMap.height);
            for (var i = 0; i < pixels.Length; i++)
                pixels[i] = pixels[i].a > 0f ? Color.white : Color.clear;

            _outline = new Texture2D(heightMap.width, heightMap.height);
            _outline.SetPixels(pixels);
            _outline.Apply();
            _outlineSource = heightMap;
            return _outline;
        }
    }
}
