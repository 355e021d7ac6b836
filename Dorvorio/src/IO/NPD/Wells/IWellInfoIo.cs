using System.Collections.Generic;
using System.IO;

namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reads a wellbore table, one dictionary of column name to value per wellbore.
    /// </summary>
    public interface IWellInfoIo
    {
        IList<Dictionary<string, string>> Load(TextReader reader);
    }
}
