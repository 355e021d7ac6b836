/*
 * Holds one role's write and admin flags on one content item, plus the existing grant's id. The
 * constructor only copies its five arguments into get-only properties, so a built model never
 * changes.
 */
using System;

namespace Dorvorio.Models.API.Permissions
{
    /// <summary>
    /// Body of RoleContentPermissions/CreateOrEdit for an existing grant, named by id.
    /// </summary>
    public class UpdateRoleContentPermissionModel
    {
        public bool canWrite { get; }
        public bool isAdmin { get; }
        public int roleId { get; }
        public Guid contentId { get; }
        public Guid id { get; }

        public UpdateRoleContentPermissionModel(bool canWrite, bool isAdmin, int roleId, Guid contentId, Guid id)
        {
            this.canWrite = canWrite;
            this.isAdmin = isAdmin;
            this.roleId = roleId;
            this.contentId = contentId;
            this.id = id;
        }
    }
}
