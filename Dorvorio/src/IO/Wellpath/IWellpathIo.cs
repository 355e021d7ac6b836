using Dorvorio.Models.Wellpath;

namespace Dorvorio.IO.Wellpath
{
    /// <summary>
    /// Reads one wellpath from a file path.
    /// </summary>
    public interface IWellpathIo
    {
        IWellpathRaw LoadFromFile(string path);
    }
}
