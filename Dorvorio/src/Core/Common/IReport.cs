using System.Collections.Generic;

namespace Dorvorio.Core.Common
{
    /// <summary>
    /// A table of rows, each mapping attribute names to values.
    /// </summary>
    public interface IReport : IEnumerable<IDictionary<string, string>>
    {
    }
}
