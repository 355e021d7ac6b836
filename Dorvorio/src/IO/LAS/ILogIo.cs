using Dorvorio.Models.WellLogs;

namespace Dorvorio.IO.LAS
{
    /// <summary>
    /// Reads one well log, from a file path or from the file's text.
    /// </summary>
    public interface ILogIo
    {
        ILog LoadFromDisk(string path);
        ILog LoadFromStream(string text);
    }
}
