/*
Interface for implementers of IPermission that allow for changing the permissions.
*/

namespace Dorvorio.Core.PermissionHandling
{
    public interface IPermissionObject
    {
        /// <summary>
        /// The loader used to read and change this object's permissions.
        /// </summary>
        PermissionLoader PermissionLoader { get; }
    }
}
