/*
 * Holds fixed file names for stored data and presentation files, so writers and readers of the
 * same data build the same names from these fields. Every entry ends in ".json" except
 * SurfaceRawZipFileName. A field's name and its value don't always share a stem, so copy the value
 * rather than infer it from the field name.
 */
namespace Dorvorio.Shared.Models.Internal
{
    public static class FileNameConstants
    {
        public static string DrawingDataFileName = "DrawingData.json";
        public static string RawDataFileName = "RawData.json";
        public static string MetaDataFileName = "MetaData.json";
        public static string FilterDataFileName = "FilterData.json";
        public static string FilterAttributesFileName = "FilterAttributes.json";
        public static string FilterFileName = "Filter.json";
        public static string TableAttributesFileName = "TableAttributes.json";
        public static string InfoPanelDataFileName = "InfoPanelData.json";
        public static string ColorDataFileName = "ColorData.json";
        public static string ColorMappingFileName = "ColorMapping.json";
        /// <summary>
        /// The value is "CustomRgb.json", not a name built from ColorRgb.
        /// </summary>
        public static string ColorRgbFileName = "CustomRgb.json";
        public static string AbbreviationDataFileName = "AbbreviationData.json";
        public static string DataSourceFileName = "DataSource.json";
        public static string DocRef = "DocumentReference.json";
        /// <summary>
        /// The value is the plural "UserSettings.json", while the content type constant for user
        /// settings is the singular "UserSetting".
        /// </summary>
        public static string UserSettings = "UserSettings.json";
        public static string DataProvider = "DataProvider.json";
        public static string ContentIdLookup = "ContentIdLookup.json";
        public static string ProspectUpdateStatus = "ProspectUpdateStatus.json";

        public static string WellboreDataFileName = "WellboreData.json";
        public static string LicenceDataFileName = "LicenceData.json";
        public static string FieldDataFileName = "FieldData.json";

        public static string SurfaceRawFileName = "SurfaceRaw.json";
        /// <summary>
        /// SurfaceRawZipFileName and SurfaceRawFileName share the stem "SurfaceRaw" and differ only
        /// by extension.
        /// </summary>
        public static string SurfaceRawZipFileName = "SurfaceRaw.zip";
        public static string SurfaceMetadataFileName = "SurfaceMetadataRaw.json";

        public static string PresentationFileName = "Presentation.json";
    }
}
