using Dorvorio.Models.Wellpath;

namespace Dorvorio.IO.Wellpath
{
    /// <summary>
    /// Reads one wellpath, from a file path or from the file's text.
    /// </summary>
    public interface IWellpathIo
    {
        IWellpathRaw LoadFromFile(string path);
        IWellpathRaw LoadFromStream(string text);
    }
}
