namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// How the values of a plot source are picked: a free selection of items, a single value, or
    /// one of the fixed lithotype breakdowns of a cuttings analysis.
    /// </summary>
    public enum PlotInputType
    {
        Selection,
        SingleValue,
        MainMineralsByLithotype,
        GrainSizeByLithotype,
        LithotypeByCutNumber,
        LithotypeByCutSize,
        LithotypeByCutSizePercentage
    }
}
