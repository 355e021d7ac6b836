/*
 * Exposes the active project, project names and all projects through get-only properties.
 */
using System.Collections.Generic;

namespace Dorvorio.Pres.Projects
{
    public class Projects : IProjects
    {
        public IActiveProject Active { get; }
        public IEnumerable<string> Names { get; }
        public IEnumerable<IProject> All { get; }
    }
}
