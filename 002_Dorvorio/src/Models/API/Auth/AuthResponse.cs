namespace Dorvorio.Models.API.Auth
{
    /// <summary>
    /// Reply of TokenAuth/Authenticate. UnAuthorizedRequest set means the login was refused.
    /// </summary>
    public class AuthResponse
    {
        public Results Result;
        public string TargetUrl;
        public bool Success;
        public object Error;
        public bool UnAuthorizedRequest;

        /// <summary>
        /// The token and the signed-in user's id.
        /// </summary>
        public class Results
        {
            public string accessToken;
            public string encryptedAccessToken;
            public int expireInSeconds;
            public int userId;
        }
    }
}
