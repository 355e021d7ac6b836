/*
 * Builds a permission either from explicit values or from a PermissionDto, whose string ids are
 * parsed and whose numeric type is cast before everything is passed to the main constructor.
 */
using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.Permissions;
using Dorvorio.Shared.Models.API.ContentPermissions;

namespace Dorvorio.Core.PermissionHandling
{
    /// <summary>
    /// One permission entry from the service. IsLoading is true while a change to it is being sent.
    /// </summary>
    public class Permission : IPermission
    {
        /// <summary>
        /// Guid.Empty when built from a DTO whose contentId does not parse as a GUID.
        /// </summary>
        public Guid ContentId { get; }
        public Guid PermissionId { get; }
        /// <summary>
        /// For a Tenant permission built from a DTO this holds dto.tenantId, so it equals TenantId.
        /// </summary>
        public int OwnerId { get; }
        public int TenantId { get; }
        public ContentPermissionType Type { get; }
        /// <summary>
        /// Unlike the ids and type, CanWrite and IsAdmin can be changed after construction.
        /// </summary>
        public bool CanWrite { get; set; }
        public bool IsAdmin { get; set; }
        public readonly BoolWatchable IsLoading = new BoolWatchable();

        public Permission(Guid contentId, Guid permissionId, int ownerId, int tenantId, ContentPermissionType type,
            bool canWrite, bool isAdmin)
        {
            ContentId = contentId;
            PermissionId = permissionId;
            OwnerId = ownerId;
            TenantId = tenantId;
            Type = type;
            CanWrite = canWrite;
            IsAdmin = isAdmin;
        }

        /// <summary>
        /// A tenant permission is owned by its tenant.
        /// </summary>
        public Permission(PermissionDto dto) : this(Guid.TryParse(dto.contentId, out var contentId) ? contentId : Guid.Empty,
            Guid.TryParse(dto.id, out var id) ? id : Guid.Empty,
            (ContentPermissionType) dto.type == ContentPermissionType.Tenant ? dto.tenantId : dto.ownerId,
            dto.tenantId, (ContentPermissionType) dto.type, dto.canWrite, dto.isAdmin)
        {
        }
    }
}
