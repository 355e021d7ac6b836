namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// File formats a log can be read from.
    /// </summary>
    public enum LogFileExtension
    {
        None,
        Las,
        Csv,
        Dev
    }
}
