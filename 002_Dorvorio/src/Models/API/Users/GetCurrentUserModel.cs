namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of Profile/GetCurrentUserProfileForEdit.
    /// </summary>
    public class GetCurrentUserModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public UserProfile result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }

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
