using System.Collections.Generic;
using Dorvorio.Models.NPD.Wells;

namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reads core photo records; what source means (a path or the CSV text) is up to the reader.
    /// </summary>
    public interface IWellCorePhotoIo
    {
        List<IWellboreCorePhoto> Load(string source);
    }
}
