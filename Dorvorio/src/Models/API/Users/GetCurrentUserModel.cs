namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of Profile/GetCurrentUserProfileForEdit.
    /// </summary>
    public class GetCurrentUserModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public UserProfile result { get; set; }

        /// <summary>
        /// The signed-in user's profile.
        /// </summary>
        public class UserProfile
        {
            public string name { get; set; }
            public string surname { get; set; }
            public string userName { get; set; }
            public string emailAddress { get; set; }
            public string phoneNumber { get; set; }
            public string timezone { get; set; }
        }
    }
}
