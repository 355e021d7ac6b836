namespace Dorvorio.Models.API.Auth
{
    /// <summary>
    /// Reply of TokenAuth/ExternalAuthenticate.
    /// </summary>
    public class ExternalAuthResponse
    {
        public Results Result;
        public bool UnAuthorizedRequest;

        /// <summary>
        /// The token issued for the external sign-in.
        /// </summary>
        public class Results
        {
            public string accessToken;
        }
    }
}
