namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reads wellbore cores; what source means (a path or the CSV text) is up to the reader.
    /// </summary>
    public interface IWellboreCoreIo
    {
    }
}
