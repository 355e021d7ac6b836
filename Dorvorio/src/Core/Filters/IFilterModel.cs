using System;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Watchables;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// A filter as the filter collection and the filter panels see it, whatever its value type:
    /// its identity, group, state watchables and the actions on it.
    /// </summary>
    public interface IFilterModel : IPermissionObject
    {
        Guid Id { get; }
        FilterVersion Version { get; }
        FilterType Type { get; }
        string Name { get; }
        string Description { get; }
        DataType DataType { get; }

        FilterGroup FilterGroup { get; }
        bool HasGroup { get; }

        BoolWatchable IsActive { get; }
        BoolWatchable IsLoading { get; }
        BoolWatchable CanReset { get; }

        Action OnDeleting { get; set; }

        void ResetFilter();
        void RefreshActive();
        void Delete();
    }
}
