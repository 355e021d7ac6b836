namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// One cored interval of a wellbore.
    /// </summary>
    public interface IWellboreCore
    {
        int CoreNumber { get; }
    }
}
