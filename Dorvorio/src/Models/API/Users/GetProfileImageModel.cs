namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of the Profile/GetProfilePicture calls.
    /// </summary>
    public class GetProfileImageModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public ProfilePicture result { get; set; }

        /// <summary>
        /// The picture as a Base64 string; empty when the user has none.
        /// </summary>
        public class ProfilePicture
        {
            public string profilePicture { get; set; }
        }
    }
}
