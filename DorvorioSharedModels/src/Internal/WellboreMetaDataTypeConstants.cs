/*
 * Names the wellbore metadata kinds, grouped by the comments into lithology, core, sedimentary and
 * failure data; the values are the strings actually compared. Some values differ from their field
 * names: Welltops is "Stratigraphy", PoroPerm is "PorosityPermeability" and WellFailure is
 * "WellboreFailure". Several values contain spaces.
 */
namespace Dorvorio.Shared.Models.Internal
{
    public static class WellboreMetaDataTypeConstants
    {
        // Lithology data
        public static string Shows = "Shows";
        public static string Paleobathymetry = "Paleobathymetry";
        public static string Modifier = "Modifier";
        public static string Cements = "Cements";

        // Core data
        public static string Cores = "Cores";
        public static string CorePhotos = "Core Photos";

        // Sedimentary Data
        public static string Casing = "Casing";
        public static string Welltops = "Stratigraphy";
        public static string CuttingsRgb = "Cuttings RGB";
        public static string CasingAndBitSize = "Casing And Bit Size";
        public static string Chronostratigraphy = "Chronostratigraphy";
        public static string Lithostratigraphy = "Lithostratigraphy";
        public static string Sequencestratigraphy = "Sequencestratigraphy";
        public static string Lithology = "Lithology";
        public static string Facies = "Facies";
        public static string Environments = "Environments";
        
        public static string PoroPerm = "PorosityPermeability";
        
        // Failure Data
        public static string WellFailure = "WellboreFailure";
    }
}
