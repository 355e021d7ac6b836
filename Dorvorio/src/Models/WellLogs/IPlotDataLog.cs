namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// A log that offers its own plot items, grouped by a label.
    /// </summary>
    public interface IPlotDataLog
    {
    }
}
