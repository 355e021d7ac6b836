using Dorvorio.Models.WellLogs;

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// Well data built from one metadata record (cores, core photos, casings, stratigraphy).
    /// SetData returns whether the record gave any data.
    /// </summary>
    public interface IWellMetadataObject
    {
        PlotItemType Type { get; }
        string Source { get; }
        bool HasData { get; }
        bool SetData(WellMetadata source);
    }
}
