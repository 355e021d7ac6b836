/*
 * Wraps each PermissionDto in a Permission and works out the effective access from the whole list,
 * recomputing it on every read.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Shared.Models.API.ContentPermissions;

namespace Dorvorio.Models.Permissions
{
    /// <summary>
    /// Permissions read from the service. Access is the highest any entry grants: admin implies
    /// write.
    /// </summary>
    public class ContentPermissions : IContentPermissions
    {
        private readonly List<Core.PermissionHandling.IPermission> _permissions;

        public IEnumerable<Core.PermissionHandling.IPermission> PermissionList => _permissions;
        public bool IsAdmin => _permissions.Any(p => p.IsAdmin);
        public bool CanWrite => IsAdmin || _permissions.Any(p => p.CanWrite);
        /// <summary>
        /// Example: entries granting write and read give Edit; any admin entry gives Admin; an
        /// empty list gives View.
        /// </summary>
        public ShareLevel ShareLevel => IsAdmin ? ShareLevel.Admin : CanWrite ? ShareLevel.Edit : ShareLevel.View;

        public ContentPermissions(IEnumerable<PermissionDto> permissions)
        {
            // The list is built once here, so later changes to the source sequence are not seen; a
            // null sequence throws.
            _permissions = permissions.Select(p => (Core.PermissionHandling.IPermission) new Permission(p)).ToList();
        }
    }
}
