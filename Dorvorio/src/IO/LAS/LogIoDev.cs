using System.IO;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.IO.LAS
{
    /// <summary>
    /// Reads LAS and DEV log files through LasReader. The file's own NULL value is used; files
    /// without one get NaN.
    /// </summary>
    public class LogIoDev : ILogIo
    {
        private readonly LasReader _reader = new LasReader(double.NaN);

        public ILog LoadFromDisk(string path)
        {
            var log = LoadFromStream(File.ReadAllText(path));
            log.FileName = Path.GetFileName(path);
            return log;
        }

        public ILog LoadFromStream(string text)
        {
            return _reader.ParseLasFromTextStream(text);
        }
    }
}
