/*
 * Extends Surface with per-client rendering data: a heightmap texture, a hillshade texture,
 * hill-shade lighting settings and a shape file. The constructor copies an ISurface's identity and
 * geometry into the base, then its domain, UTM position, property and coordinate utilities. The
 * textures stay null until their setters run.
 */
using EGIS.ShapeFileLib;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Surfaces;
using UnityEngine;

namespace Dorvorio.Surfaces
{
    public class HillShadeSettings
    {
        public float Scale { get; set; }
        public int Azimuth { get; set; }
        public int Altitude { get; set; }

        /// <summary>
        /// Azimuth 315 and altitude 45 place the light in the north-west, 45 degrees above the
        /// horizon, which is the usual hillshade convention.
        /// </summary>
        public HillShadeSettings()
        {
            Scale = 0.004125f;
            Azimuth = 315;
            Altitude = 45;
        }
    }

    public class SurfaceClient : Surface
    {
        private Texture2D HeightmapTexture { get; set; }
        private Texture2D HillshadeTexture { get; set; }
        private HillShadeSettings HillShadeSettings { get; set; }

        public ShapeFile ShapeFile { get; set; }

        public SurfaceClient(ISurface surface)
            : base(
                surface.Name,
                surface.ContentId,
                surface.ContentType,
                surface.DataType,
                surface.UtmZone,
                surface.GeodeticDatum,
                surface.GetMultiPolygon()
            )
        {
            Domain = surface.Domain;
            UtmPosition = surface.UtmPosition;
            SurfaceProperty = surface.SurfaceProperty;
            SurfaceCoordinateUtilities = surface.SurfaceCoordinateUtilities;
            // Each client starts with its own default settings; SetHillshadeSettings later swaps
            // in the passed object itself.
            HillShadeSettings = new HillShadeSettings();
        }


        public void SetHeightmapTexture(Texture2D heightmapTexture)
        {
            HeightmapTexture = heightmapTexture;
        }

        public void SetHillshadeTexture(Texture2D hillshadeTexture)
        {
            HillshadeTexture = hillshadeTexture;
        }

        public void SetHillshadeSettings(HillShadeSettings hillShadeSettings)
        {
            HillShadeSettings = hillShadeSettings;
        }

        public Texture2D GetHeightmapTexture()
        {
            return HeightmapTexture;
        }

        public Texture2D GetHillshadeTexture()
        {
            return HillshadeTexture;
        }

        public HillShadeSettings GetHillshadeSettings()
        {
            return HillShadeSettings;
        }
    }
}
