using System.Collections.Generic;
using Dorvorio.Core.PermissionHandling;

namespace Dorvorio.Models.Permissions
{
    /// <summary>
    /// The permissions held on one content item, and the access level they add up to.
    /// </summary>
    public interface IContentPermissions
    {
        IEnumerable<Core.PermissionHandling.IPermission> PermissionList { get; }
        bool CanWrite { get; }
        bool IsAdmin { get; }
        ShareLevel ShareLevel { get; }
    }
}
