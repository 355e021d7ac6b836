/*
 * Immutable request body for a new tenant grant on a content item; it carries no grant id, only
 * tenant, content and the two access flags, all fixed in the constructor.
 */
using System;

namespace Dorvorio.Models.API.Permissions
{
    /// <summary>
    /// Body of TenantContentPermissions/CreateOrEdit for a new grant.
    /// </summary>
    public class CreateTenantContentPermissionModel
    {
        public bool canWrite { get; }
        public bool isAdmin { get; }
        public int tenantId { get; }
        public Guid contentId { get; }

        public CreateTenantContentPermissionModel(bool canWrite, bool isAdmin, int tenantId, Guid contentId)
        {
            this.canWrite = canWrite;
            this.isAdmin = isAdmin;
            this.tenantId = tenantId;
            this.contentId = contentId;
        }
    }
}
