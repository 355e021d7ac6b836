using System.Collections.Generic;
using System.IO;
using Dorvorio.Models.NPD.Welltops;

namespace Dorvorio.IO.NPD.Welltops
{
    /// <summary>
    /// Reads and writes a welltops file.
    /// </summary>
    public interface IWelltopsIO
    {
        IList<IWelltop> LoadWelltops(TextReader textReader);
        void SaveWelltops(string destination, IList<IWelltop> welltops);
    }
}
