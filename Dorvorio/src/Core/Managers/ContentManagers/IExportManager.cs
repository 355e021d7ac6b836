using System;
using System.Collections.Generic;

namespace Dorvorio.Core.Managers.ContentManagers
{
    /// <summary>
    /// Writes the given content to files under a destination folder.
    /// </summary>
    public interface IExportManager
    {
        void Export(string destination, List<Guid> ids);
    }
}
