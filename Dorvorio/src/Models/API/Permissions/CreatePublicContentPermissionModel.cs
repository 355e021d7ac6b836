using System;

namespace Dorvorio.Models.API.Permissions
{
    /// <summary>
    /// Body of PublicContentPermissions/CreateOrEdit: makes a content item public.
    /// </summary>
    public class CreatePublicContentPermissionModel
    {
        public Guid contentId { get; }

        public CreatePublicContentPermissionModel(Guid contentId)
        {
            this.contentId = contentId;
        }
    }
}
