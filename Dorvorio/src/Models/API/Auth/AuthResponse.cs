namespace Dorvorio.Models.API.Auth
{
    /// <summary>
    /// Reply of TokenAuth/Authenticate. UnAuthorizedRequest set means the login was refused.
    /// </summary>
    public class AuthResponse
    {
        public Results Result;
        public bool UnAuthorizedRequest;

        /// <summary>
        /// The token and the signed-in user's id.
        /// </summary>
        public class Results
        {
            public string accessToken;
            public int userId;
        }
    }
}
