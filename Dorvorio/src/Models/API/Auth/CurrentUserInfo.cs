/*
 * Immutable snapshot of the signed-in user's profile fields, set once by the constructor in the
 * order of its parameters; nothing here checks or changes them afterwards.
 */
namespace Dorvorio.Models.API.Auth
{
    /// <summary>
    /// The signed-in user, as the client reports it after reading the profile.
    /// </summary>
    public class CurrentUserInfo
    {
        public int UserId { get; }
        public string Name { get; }
        public string Surname { get; }
        public string UserName { get; }
        public string EmailAddress { get; }
        public string PhoneNumber { get; }
        /// <summary>
        /// Kept as the text given; it is not parsed into a time zone.
        /// </summary>
        public string Timezone { get; }

        public CurrentUserInfo(int userId, string name, string surname, string userName, string emailAddress, string phoneNumber, string timezone)
        {
            UserId = userId;
            Name = name;
            Surname = surname;
            UserName = userName;
            EmailAddress = emailAddress;
            PhoneNumber = phoneNumber;
            Timezone = timezone;
        }
    }
}
