using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// Definition of a filter that a FilterModel wraps: its identity, the data it applies to and
    /// the group it belongs to (Guid.Empty for none).
    /// </summary>
    public interface IFilterBase
    {
        FilterVersion Version { get; }
        Guid ContentId { get; }
        string Name { get; }
        string Description { get; }
        DataType DataType { get; }
        List<string> ContentTypes { get; }
        Guid FilterGroupId { get; }
    }
}
