using Dorvorio.Pres.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Dorvorio.Pres.Attributes.Coloring
{
    /// <summary>
    /// Defines a color palette for a given value type (e.g. map a string or number to colors).
    /// </summary>
    public interface IPalette<in TValue>
    {
        IEnumerable<INamedColor> NamedColors();
        Color ColorFor(TValue value);
    }
}
