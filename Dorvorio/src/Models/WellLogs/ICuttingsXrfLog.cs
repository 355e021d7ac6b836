namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// X-ray fluorescence analysis of drill cuttings: element and oxide contents per sample depth.
    /// </summary>
    public interface ICuttingsXrfLog
    {
        string WellboreName { get; }
    }
}
