/*
 * Copies the display fields of a DorvorioUserInfo once, in the constructor, into an
 * IPermissionInfo whose Type is always User.
 */
using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Models.Permissions;
using UnityEngine;

namespace Dorvorio.Core.PermissionHandling
{
    /// <summary>
    /// A user of the tenant as someone content can be shared with.
    /// </summary>
    public class UserPermissionInfo : IPermissionInfo
    {
        public int OwnerId { get; }
        public string Name { get; }
        public string SecondaryInfo { get; }
        public ContentPermissionType Type => ContentPermissionType.User;
        public Sprite Image { get; }

        public UserPermissionInfo(DorvorioUserInfo user)
        {
            OwnerId = user.UserId;
            // Trim drops the joining space when a name part is empty; for example, an empty
            // surname leaves just the first name.
            Name = $"{user.Name} {user.Surname}".Trim();
            SecondaryInfo = user.EmailAddress;
            var picture = user.ProfileImage;
            // The sprite covers the whole texture, with its pivot at the centre; no picture gives
            // a null Image.
            Image = picture != null
                ? Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f))
                : null;
        }
    }
}
