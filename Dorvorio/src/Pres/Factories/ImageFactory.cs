/*
 * Supplies UI code with gradient textures and facility icons. Textures are loaded from Unity
 * Resources by path on every call. Facility sprites are not loaded here: they are read from the
 * icon set of ApplicationSettings.Theme.UiStyle.
 */
using Dorvorio.Startup;
using Unity.VisualScripting;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace Dorvorio.Pres.Factories
{
    public static class ImageFactory
    {
        public static Texture GetRainbowGradientTexture() => LoadTexture("Textures/RainbowGradient");
        public static Texture GetGrayscaleGradientTexture() => LoadTexture("Textures/GrayscaleGradient");

        /// <summary>
        /// Resources.Load returns null when no asset of that type exists at the path, so callers
        /// must handle a missing texture.
        /// </summary>
        private static Texture LoadTexture(string path)
        {
            return Resources.Load<Texture>(path);
        }

        /// <summary>
        /// Forwards to the private switch below, which returns the Sprite itself rather than a
        /// path.
        /// </summary>
        public static Sprite GetSpriteByFacilityKind(Shared.Models.NPD.Facilities.FacilityKind facilityKind) => SpritePathByFacilityKind(facilityKind); 
        
        
        private static Sprite SpritePathByFacilityKind(Shared.Models.NPD.Facilities.FacilityKind facilityKind)
        {
            // Several kinds share one icon. Both FPSO kinds map to FpsoFacility, and onshore
            // facility and terminal map to Factory. The four subsea and well-template kinds map to
            // SubseaFacility, maritime installation and offshore wind turbine to WindTurbine, and
            // substation to PowerTransformer. Any kind not listed falls through to MainFacility.
            return facilityKind switch
            {
                Shared.Models.NPD.Facilities.FacilityKind.Fpso => ApplicationSettings.Theme.UiStyle.DataTypeIcons.FpsoFacility,
                Shared.Models.NPD.Facilities.FacilityKind.MooredFpso => ApplicationSettings.Theme.UiStyle.DataTypeIcons.FpsoFacility,
                Shared.Models.NPD.Facilities.FacilityKind.OnshoreFacility => ApplicationSettings.Theme.UiStyle.DataTypeIcons.Factory,
                Shared.Models.NPD.Facilities.FacilityKind.OnshoreTerminal => ApplicationSettings.Theme.UiStyle.DataTypeIcons.Factory,
                Shared.Models.NPD.Facilities.FacilityKind.SubSeaFacility => ApplicationSettings.Theme.UiStyle.DataTypeIcons.SubseaFacility,
                Shared.Models.NPD.Facilities.FacilityKind.SubseaStructure => ApplicationSettings.Theme.UiStyle.DataTypeIcons.SubseaFacility,
                Shared.Models.NPD.Facilities.FacilityKind.SingleWellTemplate => ApplicationSettings.Theme.UiStyle.DataTypeIcons.SubseaFacility,
                Shared.Models.NPD.Facilities.FacilityKind.MultiWellTemplate => ApplicationSettings.Theme.UiStyle.DataTypeIcons.SubseaFacility,
                Shared.Models.NPD.Facilities.FacilityKind.MaritimeInstallation => ApplicationSettings.Theme.UiStyle.DataTypeIcons.WindTurbine,
                Shared.Models.NPD.Facilities.FacilityKind.OffshoreWindTurbine => ApplicationSettings.Theme.UiStyle.DataTypeIcons.WindTurbine,
                Shared.Models.NPD.Facilities.FacilityKind.Substation => ApplicationSettings.Theme.UiStyle.DataTypeIcons.PowerTransformer,
                _ => ApplicationSettings.Theme.UiStyle.DataTypeIcons.MainFacility
            };
        }
    }
}
