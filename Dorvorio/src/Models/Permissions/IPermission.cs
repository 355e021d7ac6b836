using System;

namespace Dorvorio.Models.Permissions
{
    /// <summary>
    /// One grant of access to a content item, held by a tenant, user, organizational unit or role.
    /// </summary>
    public interface IPermission
    {
        /// <summary>
        /// Raised when the displayed permission details change.
        /// </summary>
        event Action OnPermissionInfoUpdate;
        Guid ContentId { get; }
        Guid PermissionId { get; }
        /// <summary>
        /// The id of whoever holds the permission; Type says which kind of holder it is.
        /// </summary>
        int OwnerId { get; }
        int TenantId { get; }
        string Name { get; }
        string SecondaryInfo { get; }
        string TenantName { get; }
        ContentPermissionType Type { get; }
        bool CanWrite { get; }
        bool IsAdmin { get; }
    }
    
    /// <summary>
    /// Attach this interface to any object (activeObj, InfoPanel, PermissionObject etc) should hold the initialized
    /// permission loader information for reference from Descendents.
    /// </summary>
    public interface IPermissionObject
    {
        /// <summary>
        /// Loader shared with descendants so they do not each create their own.
        /// </summary>
        PermissionLoader PermissionLoader { get; }
    }

}
