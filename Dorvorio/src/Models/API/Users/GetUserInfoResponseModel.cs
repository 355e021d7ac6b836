namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of User/GetUserInfo.
    /// </summary>
    public class GetUserInfoResponseModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public UserInfo result { get; set; }

        /// <summary>
        /// A user's name, email and tenant.
        /// </summary>
        public class UserInfo
        {
            public string userName { get; set; }
            public string emailAddress { get; set; }
            public string tenancyName { get; set; }
        }
    }
}
