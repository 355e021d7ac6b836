/*
 * Same fields as the user create body, plus id, the Guid of the existing grant; all five values
 * are assigned once in the constructor and stay fixed from then on.
 */
using System;

namespace Dorvorio.Models.API.Permissions
{
    /// <summary>
    /// Body of UserContentPermissions/CreateOrEdit for an existing grant, named by id.
    /// </summary>
    public class UpdateUserContentPermissionModel
    {
        public bool canWrite { get; }
        public bool isAdmin { get; }
        public int userId { get; }
        public Guid contentId { get; }
        public Guid id { get; }

        public UpdateUserContentPermissionModel(bool canWrite, bool isAdmin, int userId, Guid contentId, Guid id)
        {
            this.canWrite = canWrite;
            this.isAdmin = isAdmin;
            this.userId = userId;
            this.contentId = contentId;
            this.id = id;
        }
    }
}
