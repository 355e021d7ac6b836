/*
 * Immutable permission body tying an organization unit, by integer id, to a content item, by Guid.
 * canWrite and isAdmin are independent flags fixed by the constructor.
 */
using System;

namespace Dorvorio.Models.API.Permissions
{
    /// <summary>
    /// Body of OrganizationUnitContentPermissions/CreateOrEdit.
    /// </summary>
    public class CreateOrganizationUnitContentPermissionModel
    {
        public bool canWrite { get; }
        public bool isAdmin { get; }
        public int organizationUnitId { get; }
        public Guid contentId { get; }

        public CreateOrganizationUnitContentPermissionModel(bool canWrite, bool isAdmin, int organizationUnitId, Guid contentId)
        {
            this.canWrite = canWrite;
            this.isAdmin = isAdmin;
            this.organizationUnitId = organizationUnitId;
            this.contentId = contentId;
        }
    }
}
