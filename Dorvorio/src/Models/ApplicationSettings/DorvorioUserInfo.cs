/*
 * Holds one user's profile fields, built from either a current-user record or a users-API record.
 * When a picture id is supplied, the constructor subscribes to the web client's friend-picture
 * event and requests the picture by UserId. The handler reacts only to the reply for this user: it
 * unsubscribes, decodes the bytes into a texture and raises OnUserInfoUpdated. Equality and
 * hashing compare the picture id, name, surname, user name, email and company name, but not
 * UserId, PhoneNumber or TimeZone.
 */
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Auth;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Models.ApplicationSettings
{
    public class DorvorioUserInfo:IEquatable<DorvorioUserInfo>
    {
        /// <summary>
        /// Raised after ProfileImage is replaced, whether by the picture reply or by a direct
        /// SetProfileImage call.
        /// </summary>
        public event Action<DorvorioUserInfo> OnUserInfoUpdated;
        public int UserId { get; }
        public string Name { get; }
        public string Surname { get; }
        public string UserName { get; }
        public string EmailAddress { get; }
        public string PhoneNumber { get; }
        /// <summary>
        /// Assigned after construction through SetCompanyName, and it feeds Equals and GetHashCode,
        /// so changing it changes the hash of an instance already stored in a hashed collection.
        /// </summary>
        public string CompanyName { get; private set; }
        public string TimeZone { get; }
        public Texture2D ProfileImage { get; private set; }

        /// <summary>
        /// Read only by Equals and GetHashCode; the picture itself is requested by UserId.
        /// </summary>
        private readonly string _profileImageId;

        private DorvorioUserInfo(int userId, string name, string surname, string userName,  string emailAddress, string phoneNumber, string timeZone, string profileImageId = "")
        {
            UserId = userId;
            Name = name;
            Surname = surname;
            UserName = userName;
            EmailAddress = emailAddress;
            PhoneNumber = phoneNumber;
            TimeZone = timeZone;
            _profileImageId = profileImageId;
            // Records built from CurrentUserInfo take the default empty id and never request a
            // picture.
            if (!String.IsNullOrEmpty(profileImageId))
            {
                // Subscribing first means the handler is in place whenever the reply event fires.
                SessionManager.Instance.WebClient.OnGotFriendProfilePicture += TrySetProfileImage;
                SessionManager.Instance.WebClient.GetProfilePictureByUserId(UserId);
            }
        }

        public DorvorioUserInfo(CurrentUserInfo info) : this(info.UserId, info.Name, info.Surname, info.UserName, info.EmailAddress, info.PhoneNumber, info.Timezone)
        {
        }
        
        /// <summary>
        /// Users-API records supply an empty time zone, and a non-empty profilePictureId starts the
        /// picture request.
        /// </summary>
        public DorvorioUserInfo(API.Users.User info) : this(info.id, info.name, info.surname, info.userName, info.emailAddress, info.phoneNumber, "", info.profilePictureId)
        {
        }

        public void SetCompanyName(string companyName)
        {
            CompanyName = companyName;
        }

        /// <summary>
        /// Every waiting instance hears the same event, so each filters on its own UserId and
        /// ignores replies for other users. It unsubscribes on the first match, so later replies
        /// for the same id are ignored.
        /// </summary>
        private void TrySetProfileImage(int userId , byte[] imageData)
        {
            if(UserId.Equals(userId))
            {
                SessionManager.Instance.WebClient.OnGotFriendProfilePicture -= TrySetProfileImage;
                SetProfileImage(imageData);
            }
        }

        public void SetProfileImage(byte[] imageData)
        {
            ProfileImage = ImageUtils.LoadTextureFromBytes(imageData);
            OnUserInfoUpdated?.Invoke(this);
        }
        

        /// <summary>
        /// A null argument gives false, and the same reference gives true before any fields are
        /// compared.
        /// </summary>
        public bool Equals(DorvorioUserInfo other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return _profileImageId == other._profileImageId && Name == other.Name && Surname == other.Surname && UserName == other.UserName && EmailAddress == other.EmailAddress && CompanyName == other.CompanyName;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if(ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so a subclass instance never equals a base
            // instance through this overload.
            if (obj.GetType() != GetType()) return false;
            return Equals((DorvorioUserInfo)obj);
        }

        /// <summary>
        /// Folds the six fields that Equals compares, in the same order: multiply by 397, then XOR
        /// in the next field's hash. Null fields contribute 0, and unchecked lets the
        /// multiplication wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (_profileImageId != null ? _profileImageId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Surname != null ? Surname.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (UserName != null ? UserName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (EmailAddress != null ? EmailAddress.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CompanyName != null ? CompanyName.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override string ToString()
        {
            // Gives two lines: name, surname and company on the first, and the user id on the
            // second.
            return $"{Name} {Surname} {CompanyName}\n{UserId}";
        }
    }
}
