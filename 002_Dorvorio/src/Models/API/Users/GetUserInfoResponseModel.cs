namespace Dorvorio.Models.API.Users
{
    /// <summary>
    /// Reply of User/GetUserInfo.
    /// </summary>
    public class GetUserInfoResponseModel
    {
        /// <summary>
        /// Null when the call fails; check success first.
        /// </summary>
        public UserInfo result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }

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
