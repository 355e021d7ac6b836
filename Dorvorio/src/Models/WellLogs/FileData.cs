using System;

namespace Dorvorio.Models.WellLogs
{
    /// <summary>
    /// Identifies a log file by its type, file name and source. Two values are equal when all
    /// three match.
    /// </summary>
    [Serializable]
    public readonly struct FileData
    {
        public LogType Type { get; }
        public string FileName { get; }
        public string Source { get; }

        public FileData(LogType type, string fileName, string source)
        {
            Type = type;
            FileName = fileName;
            Source = source;
        }
    }
}
