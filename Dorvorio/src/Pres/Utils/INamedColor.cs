using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// A colour with the name (e.g. an attribute value) it stands for.
    /// </summary>
    public interface INamedColor
    {
        string Name { get; }
        Color Color { get; }
    }
}
