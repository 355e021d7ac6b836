namespace Dorvorio.Shared.Models.Internal
{
    /// <summary>
    /// ContentTypes:
    /// Class contains constants used as content type in AddOrReplaceContentRead calls to the Dorvorio API.
    /// These will act as filterable properties and defines the content type used to share data between clients.
    /// In general follows the principle OrganizationObject, i.e. only two levels separated with underscore.
    /// Example: 'DorvorioCRM_Initiative', or 'NPD_WellborePlan'
    /// </summary>
    public static class ContentTypeConstants
    {
        /// <summary>
        /// These values are used as filterable content types, so renaming one breaks matching with
        /// content already stored under the old string.
        /// </summary>
        public static string DataSource = "DataSource";
        public static string DocRef = "DocumentReference";
        public static string Presentation = "Presentation";
        public static string TableAttributes = "TableAttributes";
        public static string Comment = "Comment";
        public static string UserSetting = "UserSetting";
        public static string MapSetup = "MapSetup";
        public static string DataProvider = "DataProvider";
        public static string DataResourceList = "DataResourceList";
        public static string InfoPanel = "InfoPanelData";
        public static string ProductionProfile = "ProductionProfile";
        /// <summary>
        /// The value differs from the member name ("ProfileSet"); stored data uses the value, not
        /// the name.
        /// </summary>
        public static string ProductionProfileSet = "ProfileSet";
        public static string Scenario = "Scenario";
        public static string Filter = "Filter";
        public static string FilterData = "FilterData";
        public static string FilterAttributes = "FilterAttributes";
        public static string ContentIdLookup = "ContentIdLookup";
        public static string ProspectUpdateStatus = "ProspectUpdateStatus";
        /// <summary>
        /// Several values drop the member's suffix, for example "Chronostratigraphy" and
        /// "WellboreData". Keep the stored string unchanged when renaming a member.
        /// </summary>
        public static string ChronostratigraphicChartData = "Chronostratigraphy";
        public static string LithostratigraphyData = "Lithostratigraphy";
        public static string WellboreMetaData = "WellboreData";
        public static string LicenceMetaData = "LicenceData";
        public static string FieldMetaData = "FieldData";
        public static string Licensees = "Licensees";
    }
}
