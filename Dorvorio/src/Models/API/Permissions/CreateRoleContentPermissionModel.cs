/*
 * Immutable request body that grants one role write or admin access to one content item; the
 * constructor sets all four values once and they cannot change afterwards.
 */
using System;

namespace Dorvorio.Models.API.Permissions
{
    /// <summary>
    /// Body of RoleContentPermissions/CreateOrEdit.
    /// </summary>
    public class CreateRoleContentPermissionModel
    {
        public bool canWrite { get; }
        public bool isAdmin { get; }
        public int roleId { get; }
        public Guid contentId { get; }

        public CreateRoleContentPermissionModel(bool canWrite, bool isAdmin, int roleId, Guid contentId)
        {
            this.canWrite = canWrite;
            this.isAdmin = isAdmin;
            this.roleId = roleId;
            this.contentId = contentId;
        }
    }
}
