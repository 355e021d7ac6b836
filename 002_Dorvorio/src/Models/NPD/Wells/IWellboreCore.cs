namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// One cored interval of a wellbore.
    /// </summary>
    public interface IWellboreCore
    {
        string WellboreName { get; }
        int CoreNumber { get; }
        double CoreIntervalTop { get; }
        double CoreIntervalBottom { get; }
        string CoreIntervalUnitOfMeasurement { get; }
    }
}
