using System;

namespace Dorvorio.Pres.Projects
{
    /// <summary>
    /// The active project. Changed fires after the change is done, never before it.
    /// </summary>
    public interface IActiveProject : IProject
    {
        /// <summary>
        /// Executed after it changed and not before
        /// </summary>
        event Action Changed;
    }
}
