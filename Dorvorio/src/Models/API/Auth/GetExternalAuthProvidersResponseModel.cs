namespace Dorvorio.Models.API.Auth
{
    /// <summary>
    /// Reply of TokenAuth/GetExternalAuthenticationProviders.
    /// </summary>
    public class GetExternalAuthProvidersResponseModel
    {
        public AuthProvider[] Result;
        public bool UnAuthorizedRequest;

        /// <summary>
        /// One external sign-in provider configured for the tenant.
        /// </summary>
        public class AuthProvider
        {
            public string Name;
            public string ClientId;
            public AuthProviderParams AdditionalParams;
        }

        /// <summary>
        /// Provider settings beyond name and client id.
        /// </summary>
        public class AuthProviderParams
        {
            public string Authority;
        }
    }
}
