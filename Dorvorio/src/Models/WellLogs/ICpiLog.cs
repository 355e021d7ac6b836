namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// A computed petrophysical interpretation log: effective porosity, water saturation and shale
    /// volume as fractions, one sample per depth, NaN where the log has no value.
    /// </summary>
    public interface ICpiLog
    {
        string WellboreName { get; }
        bool HasPhie { get; }
        float[] Phie { get; }
        float[] Swe { get; }
        float[] Vsh { get; }
    }
}
