namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reads the NPD FactPages table of development wellbores.
    /// </summary>
    public class WellInfoIoDevelopmentCsv : WellInfoIoCsv
    {
    }
}
