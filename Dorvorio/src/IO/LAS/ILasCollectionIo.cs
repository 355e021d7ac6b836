using System.Collections.Generic;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.IO.LAS
{
    /// <summary>
    /// Reads every log file of a folder.
    /// </summary>
    public interface ILasCollectionIo
    {
        IList<ILog> Load(string sourceFolder);
    }
}
