namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reads the NPD FactPages table of exploration wellbores.
    /// </summary>
    public class WellInfoIoNpdCsvExploration : WellInfoIoCsv
    {
    }
}
