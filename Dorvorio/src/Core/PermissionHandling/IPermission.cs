/*
 * Describes one content permission: Guids for the content and the permission, int owner and tenant
 * ids, a type, and write and admin flags.
 */
using System;
using Dorvorio.Models.Permissions;
using UnityEngine;

/*
Interface for permission to view certain Dorvorio content.
*/

namespace Dorvorio.Core.PermissionHandling
{
    public interface IPermission
    {
         Guid ContentId { get; }
         Guid PermissionId { get; }
         int OwnerId { get; }
         int TenantId { get; }
         ContentPermissionType Type { get; }
         bool CanWrite { get; }
         bool IsAdmin { get; }
    }
}
