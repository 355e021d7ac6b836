using Dorvorio.IO.Serialization;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A stored text.
    /// </summary>
    public interface IText : IReferenceTo<string>
    {
    }
}
