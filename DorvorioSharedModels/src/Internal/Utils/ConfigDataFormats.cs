namespace Dorvorio.Shared.Models.Internal.Utils
{
    /// <summary>
    /// Text formats of the data sources' files.
    /// </summary>
    public static class ConfigDataFormats
    {
        /// <summary>
        /// Dates in the NPD fact pages' CSV exports, e.g. 31.12.2018.
        /// </summary>
        public const string NPD_DATE_PATTERN = "dd.MM.yyyy";
    }
}
