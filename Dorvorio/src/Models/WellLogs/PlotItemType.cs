namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// What a plotted item measures: cuttings chemistry and mineralogy, log curves, and the well
    /// metadata tracks (casings, cores, chronostratigraphy).
    /// </summary>
    public enum PlotItemType
    {
        None,
        MajorElement,
        TraceElement,
        RatioElement,
        Mineral,
        Lithotype,
        Organic,
        Gamma,
        PorPerm,
        Casing,
        BitSize,
        Core,
        CorePhoto,
        Chrono,
        ChronoSystem,
        ChronoSeries,
        ChronoStage
    }
}
