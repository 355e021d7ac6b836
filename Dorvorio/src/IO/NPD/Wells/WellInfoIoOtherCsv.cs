namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reads the NPD FactPages table of other wellbores.
    /// </summary>
    public class WellInfoIoOtherCsv : WellInfoIoCsv
    {
    }
}
