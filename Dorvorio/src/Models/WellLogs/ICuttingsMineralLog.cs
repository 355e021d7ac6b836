namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// Mineral contents of drill cuttings per sample depth (XRD or QEMSCAN).
    /// </summary>
    public interface ICuttingsMineralLog
    {
    }
}
