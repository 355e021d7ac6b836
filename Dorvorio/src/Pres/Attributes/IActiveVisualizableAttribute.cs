using System;

namespace Dorvorio.Pres.Attributes
{
    /// <summary>
    /// The attribute currently used for colouring; Changed gives the new name and parameters.
    /// </summary>
    public interface IActiveVisualizableAttribute<in TOwner> : IVisualizableAttribute<TOwner>
    {
        event Action<string, string[]> Changed;
    }
}
