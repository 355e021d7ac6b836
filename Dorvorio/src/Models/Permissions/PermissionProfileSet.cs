using Dorvorio.Core.PermissionHandling;
using Dorvorio.Shared.Models.ProductionProfiles;

namespace Dorvorio.Models.Permissions
{
    /// <summary>
    /// A production profile set together with the loader of its permissions.
    /// </summary>
    public class PermissionProfileSet : Core.PermissionHandling.IPermissionObject
    {
        public ProfileSet ProfileSet { get; }
        public PermissionLoader PermissionLoader { get; }

        public PermissionProfileSet(ProfileSet profileSet)
        {
            ProfileSet = profileSet;
            PermissionLoader = new PermissionLoader(profileSet.ContentId, profileSet.Name);
        }
    }
}
