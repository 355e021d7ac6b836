using System.Collections.Generic;
using Dorvorio.Models.Wellpath;

namespace Dorvorio.IO.Wellpath
{
    /// <summary>
    /// Reads every wellpath file of a folder.
    /// </summary>
    public interface IWellpathCollectionIo
    {
        IList<IWellpathRaw> Load(string sourceFolder);
    }
}
