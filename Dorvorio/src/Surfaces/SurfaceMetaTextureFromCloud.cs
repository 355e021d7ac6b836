using System;
using Dorvorio.Shared.Models.Surfaces;
using UnityEngine;

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// The images of a surface kept in the cloud (its metadata file): the original grid image, the
    /// height map and the hillshade as base64 PNGs, with the raster metadata.
    /// </summary>
    public class SurfaceMetaTextureFromCloud
    {
        public Guid ContentId { get; }
        public GdalMetaData Metadata { get; set; }
        public string OriginalSurfaceImage { get; set; }
        public string HeightMap { get; set; }
        public string HillShade { get; set; }

        public SurfaceMetaTextureFromCloud(Guid contentId)
        {
            ContentId = contentId;
        }

        public Texture2D GetHeightMapTexture() => ToTexture(HeightMap);

        public Texture2D GetHillShadeTexture() => ToTexture(HillShade);

        /// <summary>
        /// Null when there is no image or it does not load.
        /// </summary>
        private static Texture2D ToTexture(string base64Png)
        {
            if (string.IsNullOrEmpty(base64Png)) return null;
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(Convert.FromBase64String(base64Png)) ? texture : null;
        }
    }
}
