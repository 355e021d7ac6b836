/*
 * Project collection exposing the active project, the names and all projects, with activation by
 * index and an add-and-activate call.
 */
using System.Collections.Generic;

namespace Dorvorio.Pres.Projects
{
    public interface IProjects
    {
        IActiveProject Active { get; }
        IEnumerable<string> Names { get; }
        IEnumerable<IProject> All { get; }

        void ActivateAt(int index);
        void AddAndActivate(string userName);
    }
}
