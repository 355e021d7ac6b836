/*
 * Immutable body for signing in through an external provider. The lowercase property names serve
 * as the JSON field names, and every value is fixed by the constructor.
 */
namespace Dorvorio.Models.API.Auth
{
    /// <summary>
    /// Body of TokenAuth/ExternalAuthenticate.
    /// </summary>
    public class ExternalAuthRequest
    {
        public string authProvider { get; }
        public string providerKey { get; }
        public string providerAccessCode { get; }
        public string returnUrl { get; }
        public bool singleSignIn { get; }

        public ExternalAuthRequest(string authProvider, string providerKey, string providerAccessCode, string returnUrl, bool singleSignIn)
        {
            this.authProvider = authProvider;
            this.providerKey = providerKey;
            this.providerAccessCode = providerAccessCode;
            this.returnUrl = returnUrl;
            this.singleSignIn = singleSignIn;
        }
    }
}
