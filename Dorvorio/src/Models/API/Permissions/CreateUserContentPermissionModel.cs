/*
 * Immutable request body for a new user grant on a content item; there is no grant id, and all
 * four values are set once by the constructor and then stay fixed.
 */
using System;

namespace Dorvorio.Models.API.Permissions
{
    /// <summary>
    /// Body of UserContentPermissions/CreateOrEdit for a new grant.
    /// </summary>
    public class CreateUserContentPermissionModel
    {
        public bool canWrite { get; }
        public bool isAdmin { get; }
        public int userId { get; }
        public Guid contentId { get; }

        public CreateUserContentPermissionModel(bool canWrite, bool isAdmin, int userId, Guid contentId)
        {
            this.canWrite = canWrite;
            this.isAdmin = isAdmin;
            this.userId = userId;
            this.contentId = contentId;
        }
    }
}
