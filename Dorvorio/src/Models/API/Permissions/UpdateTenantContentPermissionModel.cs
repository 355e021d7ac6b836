/*
 * Same fields as the tenant create body, plus id, the Guid of the existing grant; all five values
 * are set once in the constructor and cannot be altered afterwards.
 */
using System;

namespace Dorvorio.Models.API.Permissions
{
    /// <summary>
    /// Body of TenantContentPermissions/CreateOrEdit for an existing grant, named by id.
    /// </summary>
    public class UpdateTenantContentPermissionModel
    {
        public bool canWrite { get; }
        public bool isAdmin { get; }
        public int tenantId { get; }
        public Guid contentId { get; }
        public Guid id { get; }

        public UpdateTenantContentPermissionModel(bool canWrite, bool isAdmin, int tenantId, Guid contentId, Guid id)
        {
            this.canWrite = canWrite;
            this.isAdmin = isAdmin;
            this.tenantId = tenantId;
            this.contentId = contentId;
            this.id = id;
        }
    }
}
