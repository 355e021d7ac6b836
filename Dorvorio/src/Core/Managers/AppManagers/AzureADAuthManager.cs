using System;
using Dorvorio.IO.API;
using Dorvorio.Models.API;
using Dorvorio.Models.API.Auth;
using Microsoft.Identity.Client;
using UnityEngine;
using System.Linq;
using System.Security.Claims;
using System.Text;

namespace Dorvorio.Core.Managers.AppManagers
{
    public class AzureADAuthManager
    {
        // Flag to signify that the current tenant has Active Directory SSO enabled
        public bool TenantHasAdAuthEnabled { get; private set; }
        // Stores the list of external auth providers from the server
        private GetExternalAuthProvidersResponseModel.AuthProvider[] _authProviders;
        // The auth provider's client ID
        private string _clientId = "";
        // The auth provider's authority URL
        private string _authority = "";
        // What permission scopes to request
        private string[] _scopes = { "user.read", "openid" };
        // The registered redirect URI
        private string _redirectUri = "http://localhost:2020";
        // The auth provider name (from the server)
        private string _authProvider = "";
        // The user's provider ID token
        private string _idToken = "";
        // The user's provider key
        private string _providerKey = "";
        // Microsoft Identity Client for auth
        private IPublicClientApplication _publicClientApplication;
        // The API client instance
        private IDorvorioApiClient _apiClient;
        // Called when the tenant has AD Auth
        public Action OnHasAuthProvider;
        // Called with the message when the provider's sign-in fails
        public Action<string> OnAuthFailed;
        /// <summary>
        /// Tenant captured when the provider request was sent; a callback for any other tenant is
        /// ignored so a stale reply cannot overwrite the current setup.
        /// </summary>
        private int _pendingTenantId;
        private string _pendingTenantName;

        // Constructor
        public AzureADAuthManager()
        {
            // The web client is read once here, so a client replaced on SessionManager later is
            // not seen by this instance.
            _apiClient = SessionManager.Instance.WebClient;
        }

        // Gets a list of external auth providers configured on the server
        public void GetAuthProviders()
        {
            // Reset Providers
            _authProviders = Array.Empty<GetExternalAuthProvidersResponseModel.AuthProvider>();
            // Cleared before the request so a login started before the reply arrives cannot reuse
            // the previous tenant's client application.
            _publicClientApplication = null;
            _pendingTenantName = SessionManager.Instance.CurrentUserTenantName;
            _pendingTenantId = SessionManager.Instance.CurrentUserTenantId;
            // Get auth providers for the current tenant
            var requestTenantId = _pendingTenantId;
            _apiClient.GetExternalAuthenticationProviders(requestTenantId,
                new DorvorioApiClient.OnGetExternalAuthProvidersRequestFinishedDelegate(c => { OnGotAuthProvidersCallback(requestTenantId, c); }));
        }

        // Callback for when the list of external auth providers for a given tenant is returned from the server
        private void OnGotAuthProvidersCallback(int tenantId, GetExternalAuthProvidersResponseModel.AuthProvider[] providers)
        {
            // Check if the request matches the pending request
            if (tenantId != _pendingTenantId) return;
            
            // Check if there are any external auth providers configured for this tenant
            if (providers != null && providers.Length > 0)
            {
                // Only the first provider is used; any further entries are stored but never read
                // here.
                _authProviders = providers;
                // Set the auth provider name 
                _authProvider = _authProviders[0].Name;
                // Set Client ID
                _clientId = _authProviders[0].ClientId;
                // Set Authority
                _authority = _authProviders[0].AdditionalParams.Authority.Replace("v2.0", "");

                // Create Client Application
                _publicClientApplication = PublicClientApplicationBuilder.Create(_clientId)
                    .WithAuthority(_authority, true)
                    .WithRedirectUri(_redirectUri)
                    .Build();
                // Tenant has Auth Provider(s) configured
                TenantHasAdAuthEnabled = true;

                // Callback that we found an auth provider
                OnHasAuthProvider?.Invoke();
            }
            else
            {
                // No Auth Providers configured for this tenant
                TenantHasAdAuthEnabled = false;
            }
        }

        // Starts the authentication process by acquiring a token from Azure AD
        public async void LoginWithAzureAD()
        {
            // Throws if no provider has been loaded yet, because the client application is null
            // until a non-empty provider list arrives. Only MsalException is caught, and as an
            // async void method any other exception escapes to the caller's context.
            try
            {
                // Acquire token interactively
                var authResult = await _publicClientApplication.AcquireTokenInteractive(_scopes)
                    .WithUseEmbeddedWebView(false) // Use system browser (optional)
                    .ExecuteAsync();

                // The token is now acquired, and you can use it to access protected resources on behalf of the user
                Debug.Log("Id Token acquired.");

                // Save the Id token
                _idToken = authResult.IdToken;
                // Get provider key
                string providerKey =
                    authResult.ClaimsPrincipal.Claims.ToList().First(x => x.Type == "sub").Value;
                // First() throws when the token has no "sub" claim; that exception is not an
                // MsalException and is not caught here.
                _providerKey = providerKey;

                // Call the API Client to authenticate with the retrieved values
                ExternalAuth();
            }
            catch (MsalException ex)
            {
                // Handle authentication errors
                Debug.LogError("Authentication error: " + ex.Message);
                OnAuthFailed?.Invoke("Authentication error: " + ex.Message);
            }
        }
        
        // Sends a request to the API client to authenticate with the saved values
        public void ExternalAuth()
        {
            // Authenticate
            var authProvider = _authProvider;
            var providerKey = _providerKey;
            var idToken = _idToken;
            var returnUrl = ""; // Return URl 
            bool trackInDorvorio = true; // Track Login/Logout Events using the DORVORIO API Server
            // A handler is added on every call and never removed, so repeated logins log the
            // success message once per earlier call.
            _apiClient.OnLoginSuccess += LoginMessage;
            // The tenant comes from the current session rather than the tenant whose providers
            // were loaded, so the two can differ if the session changed in between.
            _apiClient.SetTenantId(SessionManager.Instance.CurrentUserTenantId.ToString(), SessionManager.Instance.CurrentUserTenantName);
            _apiClient.ExternalAuthenticate(authProvider, providerKey, idToken, returnUrl, trackInDorvorio);
        }

        // Called once login is successful
        private void LoginMessage()
        {
            Debug.Log("Login successful.");
        }

        [Serializable]
        public class AzureTokenPayload
        {
            public string unique_name;
        }
        
        // Decodes the Base64 payload of the Azure token directly
        private string GetEmailFromAzureToken(string azureToken)
        {
            try
            {
                // JWT structure: <Header>.<Payload>.<Signature>
                var jwtParts = azureToken.Split('.');
                if (jwtParts.Length >= 2)
                {
                    // JWT segments use the URL-safe base64 alphabet without padding, which
                    // Convert.FromBase64String does not accept until it is mapped back.
                    var base64Payload = jwtParts[1].Replace('-', '+').Replace('_', '/');
                    // Pads to a multiple of four: a 22-character payload gets 2 '=' characters,
                    // and a 24-character payload gets none.
                    base64Payload = base64Payload.PadRight(base64Payload.Length + (4 - base64Payload.Length % 4) % 4, '=');
                    var payloadData = Convert.FromBase64String(base64Payload);
                    var payloadJson = Encoding.UTF8.GetString(payloadData);
                    // JsonUtility fills only matching fields, so a payload without unique_name
                    // still yields an object whose field is null.
                    var payloadObj = JsonUtility.FromJson<AzureTokenPayload>(payloadJson);
                    if (payloadObj != null)
                    {
                        return payloadObj.unique_name;
                    }
                    else
                    {
                        Debug.LogWarning("The 'email' field is not present in the JWT token payload.");
                    }
                }
                else
                {
                    Debug.LogWarning("The JWT token does not have the expected structure.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error decoding the JWT token: " + ex.Message);
            }

            // Returned on malformed tokens, decode errors or a null parse.
            return null;
        }
    }
}
