/*
 * Wraps the platform's HTTP endpoints for sign-in, users, tenants, notifications, content files,
 * permissions and surface conversions in one client built on BestHTTP and Newtonsoft.Json. Login,
 * ExternalAuthenticate, SetAuthToken and SetTenantId fill the shared token and tenant fields.
 * Nearly every other request copies those fields into its headers at the moment it is built, so a
 * request built earlier keeps the values it had then. Most calls go through the four
 * New*HttpRequest builders, while sign-in, multipart uploads and surface conversions build their
 * requests by hand with the same header pattern. Responses go either to a caller's callback,
 * usually wrapped by NetworkHandler.Register, or to private handlers that parse the JSON and raise
 * the class's events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using BestHTTP;
using GeoJSON.Net.Feature;
using Dorvorio.Models.API.Auth;
using Dorvorio.Models.API.Users;
using Dorvorio.Models.Media;
using Newtonsoft.Json;
using Dorvorio.Core.Managers;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Models.API.Content;
using Dorvorio.Shared.Models.GeoJson.Models;
using Dorvorio.Shared.Models.Generic.Countries;
using Dorvorio.Shared.Models.Internal;
using System.IO;
using File = System.IO.File;
using Newtonsoft.Json.Linq;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Shared.Models.NPD.Applications;
using Dorvorio.Shared.Models.Surfaces;
using UnityEngine;
using Dorvorio.Surfaces;
using Dorvorio.Models.API.Filter;
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Permissions;

namespace Dorvorio.IO.API
{
    /// <summary>
    /// Client for the platform's REST API. Requests are sent asynchronously and results come back
    /// through callbacks or the events below. Tenant and token state is read each time a request is
    /// built, so it must be set before the calls that depend on it.
    /// </summary>
    public class DorvorioApiClient : IDorvorioApiClient
    {
        /// <summary>
        /// Set once by the constructor and read by every request builder. GetContentFromUrl and
        /// GetLicenseesForField are the only requests whose URI does not start with it, and
        /// GetTenantLogoUrl uses it only to build a string.
        /// </summary>
        private readonly string _baseUrl;
        /// <summary>
        /// Starts empty, so requests built before a login or SetAuthToken carry a bare "Bearer "
        /// authorization header.
        /// </summary>
        private string _accessToken = "";
        /// <summary>
        /// Written by Login and SetTenantId but read only by Login, which puts it into the
        /// AuthRequest body. Every other request identifies the tenant through _tenantIdNumber
        /// alone.
        /// </summary>
        private string _tenantName;
        /// <summary>
        /// Value of the Abp.TenantId header on requests made by the builders and on the hand-built
        /// uploads and conversions. Login and SetTenantId set it. GetUserTenantId,
        /// SendPasswordResetCode and GetExternalAuthenticationProviders do not read it, so they can
        /// run before a tenant is chosen.
        /// </summary>
        private string _tenantIdNumber;
        /// <summary>
        /// Read only by GetLicenseesForField, which sends it in the X-Dorvorio-Header header.
        /// Nothing in the class assigns it after initialization.
        /// </summary>
        private string _externalApiToken = "<EXTERNAL_API_TOKEN>";
        /// <summary>
        /// Set only by Login. GetUserInfo reports this id and hands it to Sentry, so after
        /// ExternalAuthenticate it keeps whatever value it held before.
        /// </summary>
        private int _currentUserId;


        /// <summary>
        /// Paths are appended to baseUrl by plain string concatenation, with nothing inserted
        /// between them. Some paths start with "/" and some do not, so the form of baseUrl decides
        /// the final URL.
        /// </summary>
        public DorvorioApiClient(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Raised by Login and ExternalAuthenticate only after the new access token is stored, so a
        /// handler can issue authorized requests straight away, for example GetUserInfo.
        /// </summary>
        public event Action OnLoginSuccess;

        /// <summary>
        /// Receives a readable message for both kinds of failure: a non-success HTTP status, whose
        /// message includes the status code and response message, and a success status whose body
        /// is flagged as unauthorized.
        /// </summary>
        public event Action<string> OnLoginError;

        /// <summary>
        /// Raised only by the parameterless GetUserInfo, and only when its profile request
        /// succeeds.
        /// </summary>
        public event Action<CurrentUserInfo> OnGotUserInfo;

        /// <summary>
        /// Carries the decoded bytes of the current user's picture, as requested by
        /// GetUserProfileImage.
        /// </summary>
        public event Action<byte[]> OnUserImageDownloaded;

        /// <summary>
        /// Pairs the decoded picture with the profilePictureId of the GetProfilePictureById call
        /// that asked for it.
        /// </summary>
        public event Action<string, byte[]> OnGotProfilePictureWithId;

        /// <summary>
        /// Pairs the decoded picture with the userId given to GetProfilePictureByUserId.
        /// </summary>
        public event Action<int, byte[]> OnGotFriendProfilePicture;

        /// <summary>
        /// Stores the tenant before sending, because the Abp.TenantId header and the request body
        /// both read the stored values. On success the user id and the access token are kept for
        /// later calls, and then OnLoginSuccess fires.
        /// </summary>
        public void Login(string email, string password, string tenantName, string tenantId)
        {
            _tenantName = tenantName;
            _tenantIdNumber = tenantId;
            var requestModel = new AuthRequest(email, password, _tenantName, true);
            var stringAsJson = JsonConvert.SerializeObject(requestModel);
            // Built directly instead of through NewPostHttpRequest, so no authorization header is
            // attached. The request exists to obtain the token that the builders would add.
            var req = new HTTPRequest(
                new Uri(_baseUrl + "/api/TokenAuth/Authenticate"),
                HTTPMethods.Post,
                NetworkHandler.Register(delegate(HTTPRequest request, HTTPResponse response)
                {
                    if (response.IsSuccess)
                    {
                        var model = JsonConvert.DeserializeObject<AuthResponse>(response.DataAsText);
                        // The server can answer with HTTP success while still refusing the login.
                        // That case is reported through OnLoginError, and the stored token is left
                        // unchanged.
                        if (model.UnAuthorizedRequest)
                        {
                            OnLoginError?.Invoke("Login failed. You might need to set a new password.");
                            return;
                        }
                        // The user id is stored before the token and before OnLoginSuccess, so a
                        // handler that calls GetUserInfo finds both values in place.
                        _currentUserId = model.Result.userId;
                        _accessToken = model.Result.accessToken;
                        OnLoginSuccess?.Invoke();
                    }
                    else
                    {
                        OnLoginError?.Invoke(
                            $"Login failed with message: {response.Message} and status code: {response.StatusCode}");
                    }
                }));
            req.AddHeader("content-type", "application/json");
            // Reads the field assigned a few lines above, so the header matches the tenantId
            // argument of this call.
            req.AddHeader("Abp.TenantId", _tenantIdNumber);
            // The JSON string becomes the raw UTF-8 body. The content-type header above tells the
            // server to parse it as JSON.
            req.RawData = new UTF8Encoding().GetBytes(stringAsJson);
            req.Send();
        }

        /// <summary>
        /// Lets a token obtained elsewhere be reused. The current user id is not set here.
        /// </summary>
        public void SetAuthToken(string token)
        {
            // Only requests built after this call carry the new token, because each builder copies
            // _accessToken into its header at the moment it runs.
            _accessToken = token;
        }

        public void SetTenantId(string id, string name)
        {
            // Like SetAuthToken, this affects only requests built afterwards. The id comes first
            // and the name second, the reverse of Login's tenant parameter order.
            _tenantIdNumber = id;
            _tenantName = name;
        }

        /// <summary>
        /// Sent without tenant or authorization headers, so it can run before the tenant is known.
        /// The email is escaped before it is appended.
        /// </summary>
        public void GetUserTenantId(string email, OnRequestFinishedDelegate callback)
        {
            // Uri.EscapeDataString turns reserved characters into percent escapes. A "+" is sent
            // as "%2B" and an "@" as "%40", so both stay part of the value instead of being read
            // as query syntax.
            var path = "/api/services/app/User/GetUserTenantId?usernameOrEmailAddress=" + Uri.EscapeDataString(email);
            var request = new HTTPRequest(
                new Uri(_baseUrl + path),
                HTTPMethods.Get,
                NetworkHandler.Register(callback));
            request.AddHeader("content-type", "application/json");
            request.Send();
        }

        /// <summary>
        /// Asks the server to mail the user of the email in the tenant a link to set a new
        /// password. Sent without authorization, since that user cannot sign in.
        /// </summary>
        public void SendPasswordResetCode(string email, int tenantId, OnRequestFinishedDelegate callback)
        {
            var request = new HTTPRequest(
                new Uri(_baseUrl + "/api/services/app/Account/SendPasswordResetCode"),
                HTTPMethods.Post,
                NetworkHandler.Register(callback));
            request.AddHeader("content-type", "application/json");
            // The tenant comes from the argument, so this works before SetTenantId or Login has
            // stored one.
            request.AddHeader("Abp.TenantId", tenantId.ToString());
            // The anonymous object serializes to a JSON object whose one property, emailAddress,
            // holds the given email.
            request.RawData = new UTF8Encoding().GetBytes(JsonConvert.SerializeObject(new { emailAddress = email }));
            request.Send();
        }

        public delegate void OnGetExternalAuthProvidersRequestFinishedDelegate(GetExternalAuthProvidersResponseModel.AuthProvider[] authProviders);

        /// <summary>
        /// The tenant id comes from the argument, not the stored tenant. The callback runs only
        /// when the response parses and is authorized. Failures invoke nothing.
        /// </summary>
        public void GetExternalAuthenticationProviders(int tenantId, OnGetExternalAuthProvidersRequestFinishedDelegate callback)
        {
            var path = "/api/TokenAuth/GetExternalAuthenticationProviders";
            var request = new HTTPRequest(
                new Uri(_baseUrl + path),
                HTTPMethods.Get,
                NetworkHandler.Register(delegate(HTTPRequest request, HTTPResponse response)
                {
                    if (response.IsSuccess)
                    {
                        var json = response.DataAsText;
                        var model = JsonConvert.DeserializeObject<GetExternalAuthProvidersResponseModel>(json);
                        // A body that deserializes to null, or a model flagged unauthorized, ends
                        // the handler without calling back, just like a failed status.
                        if (model != null && !model.UnAuthorizedRequest)
                        {
                            // Passes model.Result on as it is, so the callback receives whatever
                            // provider array the server returned.
                            callback?.Invoke(model.Result);
                        }
                    }
                }));
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Abp.TenantId", tenantId.ToString());
            request.Send();
        }

        /// <summary>
        /// Uses the stored tenant id for its header, so SetTenantId or Login must have set it
        /// first. Only the access token is stored from the response.
        /// </summary>
        public void ExternalAuthenticate(string authProvider, string providerKey, string providerAccessCode,
            string returnUrl, bool singleSignIn)
        {
            // Unlike Login, no tenant name goes into the body. The tenant is identified only by
            // the header added below.
            var requestModel = new ExternalAuthRequest(authProvider, providerKey, providerAccessCode, returnUrl,
                singleSignIn);
            var stringAsJson = JsonConvert.SerializeObject(requestModel);
            var req = new HTTPRequest(
                new Uri(_baseUrl + "/api/TokenAuth/ExternalAuthenticate"),
                HTTPMethods.Post,
                NetworkHandler.Register(delegate(HTTPRequest request, HTTPResponse response)
                {
                    if (response.IsSuccess)
                    {
                        var model = JsonConvert.DeserializeObject<ExternalAuthResponse>(response.DataAsText);
                        // A success status can still carry a refusal. In that case OnLoginError
                        // fires with a message pointing at the external auth settings, and the
                        // stored token is not changed.
                        if (model.UnAuthorizedRequest)
                        {
                            OnLoginError?.Invoke("Login failed. Check External Auth settings.");
                            return;
                        }

                        // Replaces the token for every request built from here on.
                        _accessToken = model.Result.accessToken;
                        OnLoginSuccess?.Invoke();
                    }
                    else
                    {
                        OnLoginError?.Invoke(
                            $"Login failed with message: {response.Message} and status code: {response.StatusCode}");
                    }
                }));
            req.AddHeader("content-type", "application/json");
            req.AddHeader("Abp.TenantId", _tenantIdNumber);
            req.RawData = new UTF8Encoding().GetBytes(stringAsJson);
            req.Send();
        }

        /// <summary>
        /// The callback fires only on a successful response. It also attaches the user's id, email
        /// and user name to Sentry so later error reports identify the user.
        /// </summary>
        public void GetUserInfo()
        {
            // The path carries no user id, so the bearer token decides which profile comes back.
            // The call must therefore follow a login or SetAuthToken.
            var req = NewGetHttpRequest("/api/services/app/Profile/GetCurrentUserProfileForEdit", NetworkHandler.Register(delegate( HTTPRequest request, HTTPResponse response)
                {
                    if (response.IsNonNullAndSuccess())
                    {
                        var infoModel = JsonConvert.DeserializeObject<GetCurrentUserModel>(response.DataAsText);
                        // The id comes from the stored _currentUserId, not from the response, so
                        // it is the one the last Login recorded.
                        var res = new CurrentUserInfo(
                            _currentUserId,
                            infoModel.result.name,
                            infoModel.result.surname,
                            infoModel.result.userName,
                            infoModel.result.emailAddress,
                            infoModel.result.phoneNumber,
                            infoModel.result.timezone);

                        // The Sentry user is set before OnGotUserInfo fires, so errors reported
                        // from the event's handlers already carry this user.
                        Sentry.SentrySdk.ConfigureScope(scope =>
                        {
                            scope.User = new Sentry.SentryUser
                            {
                                Id = _currentUserId.ToString(),
                                Email = infoModel.result.emailAddress,
                                Username = infoModel.result.userName
                            };
                        });
                        
                        OnGotUserInfo?.Invoke(res);
                    }
                }));
            req.Send();
        }

        /// <summary>
        /// Result is delivered through OnUserImageDownloaded. No event fires when the picture
        /// string is empty or the request fails.
        /// </summary>
        public void GetUserProfileImage()
        {
            // OnGetProfilePictureCompleted is passed to the builder, which registers it with
            // NetworkHandler like any caller callback.
            var request = NewGetHttpRequest("/api/services/app/Profile/GetProfilePicture", OnGetProfilePictureCompleted);

            request.Send();
        }

        /// <summary>
        /// The requested id is passed back with the bytes so that callers waiting on several
        /// pictures can tell them apart.
        /// </summary>
        public void GetProfilePictureById(string profilePictureId)
        {
            var getProfilePictureByIdEndpoint = "/api/services/app/Profile/GetProfilePictureById";
            // The lambda captures profilePictureId, so each request's handler reports its own id
            // even when several requests are in flight. The id goes into the query as given,
            // without escaping.
            var request = NewGetHttpRequest(
                $"{getProfilePictureByIdEndpoint}?profilePictureId={profilePictureId}",
                (_, response) => { OnGotProfilePictureWithIdCompleted(response, profilePictureId); });

            request.Send();
        }

        /// <summary>
        /// As with GetProfilePictureById, the user id is echoed in OnGotFriendProfilePicture to
        /// match the answer to its request.
        /// </summary>
        public void GetProfilePictureByUserId(int userId)
        {
            var getFriendProfilePictureEndpoint = "/api/services/app/Profile/GetProfilePictureByUser";
            // As above, the captured userId travels into the handler. An int needs no escaping in
            // the query.
            var request = NewGetHttpRequest(
                $"{getFriendProfilePictureEndpoint}?userId={userId}",
                (_, response) => { OnGotFriendProfilePictureCompleted(response, userId); });

            request.Send();
        }

        /// <summary>
        /// An empty picture string means the user has none, and no event is raised. The non-empty
        /// string is Base64, and Convert.FromBase64String throws on malformed input.
        /// </summary>
        private void OnGotFriendProfilePictureCompleted(HTTPResponse response, int userId)
        {
            if (response.IsSuccess)
            {
                var getProfileImageModel = JsonConvert.DeserializeObject<GetProfileImageModel>(response.DataAsText);
                if (!getProfileImageModel.result.profilePicture.Equals(string.Empty))
                {
                    var arr = Convert.FromBase64String(getProfileImageModel.result.profilePicture);
                    OnGotFriendProfilePicture?.Invoke(userId, arr);
                }
            }
        }

        /// <summary>
        /// Asks for at most 1000 users in one page.
        /// </summary>
        public void GetUsers(OnRequestFinishedDelegate callback)
        {
            // Only the first page is requested. No follow-up call fetches users beyond the first
            // 1000.
            var body = JsonConvert.SerializeObject(new GetUsersModel {maxResultCount = 1000});
            var req = NewPostHttpRequest("/api/services/app/User/GetUsers", NetworkHandler.Register(callback));
            req.RawData = new UTF8Encoding().GetBytes(body);
            req.Send();
        }

        /// <summary>
        /// The parameters are filled from result.userName, result.emailAddress and
        /// result.tenancyName, in that order.
        /// </summary>
        public delegate void OnGetUserInfoRequestFinishedDelegate(string userName, string email, string tenantName);

        /// <summary>
        /// This handler is not passed through NetworkHandler.Register, unlike most requests here.
        /// </summary>
        public void GetUserInfo(int tenantId, int userId, OnGetUserInfoRequestFinishedDelegate callback)
        {
            // NewGetHttpRequest still wraps this delegate with NetworkHandler.Register, so it is
            // registered once, by the builder. The tenant and user ids travel in the query, while
            // the headers carry the stored tenant and token.
            var req = NewGetHttpRequest(
                $"/api/services/app/User/GetUserInfo?tenantid={tenantId}&userid={userId}",
                delegate(HTTPRequest request, HTTPResponse response)
                {
                    // The null check lets the handler ignore a missing response instead of
                    // dereferencing it.
                    if (response != null && response.IsSuccess)
                    {
                        var json = response.DataAsText;
                        var model = JsonConvert.DeserializeObject<GetUserInfoResponseModel>(json);
                        if (model != null) callback?.Invoke(model.result.userName, model.result.emailAddress, model.result.tenancyName);
                    }
                });

            req.Send();
        }

        /// <summary>
        /// Handler for GetUserProfileImage. It follows the same steps as the two by-id handlers:
        /// deserialize, skip an empty picture string, decode the Base64 and raise an event. Only
        /// the event and the id passed along differ.
        /// </summary>
        private void OnGetProfilePictureCompleted(HTTPRequest request, HTTPResponse response)
        {
            if (response.IsSuccess)
            {
                var getProfileImageModel = JsonConvert.DeserializeObject<GetProfileImageModel>(response.DataAsText);
                if (!getProfileImageModel.result.profilePicture.Equals(string.Empty))
                {
                    var arr = Convert.FromBase64String(getProfileImageModel.result.profilePicture);
                    OnUserImageDownloaded?.Invoke(arr);
                }
            }
        }

        /// <summary>
        /// Takes the id as a parameter so that the lambda in GetProfilePictureById can forward its
        /// captured value.
        /// </summary>
        private void OnGotProfilePictureWithIdCompleted(HTTPResponse response, string profilePictureId)
        {
            if (response.IsSuccess)
            {
                var getProfileImageModel = JsonConvert.DeserializeObject<GetProfileImageModel>(response.DataAsText);
                if (!getProfileImageModel.result.profilePicture.Equals(string.Empty))
                {
                    var arr = Convert.FromBase64String(getProfileImageModel.result.profilePicture);
                    OnGotProfilePictureWithId?.Invoke(profilePictureId, arr);
                }
            }
        }

        /// <summary>
        /// Filled from result.teanacyCodeName and result.tenancyName, in that order.
        /// </summary>
        public delegate void OnGetTenantInfoRequestFinishedDelegate(string tenantCode, string tenantName);

        /// <summary>
        /// The callback receives the tenant code first and the tenancy name second.
        /// </summary>
        public void GetTenantInfo(int tenantId, OnGetTenantInfoRequestFinishedDelegate callback)
        {
            // Queries by the tenantId argument, but the request headers still carry the stored
            // tenant and token.
            var req = NewGetHttpRequest(
                $"/api/services/app/User/GetTenantInfo?tenantid={tenantId}",
                NetworkHandler.Register(delegate(HTTPRequest request, HTTPResponse response)
                {
                    if (response != null && response.IsSuccess)
                    {
                        var json = response.DataAsText;
                        var model = JsonConvert.DeserializeObject<GetTenantInfoResponseModel>(json);
                        if (model != null) callback?.Invoke(model.result.teanacyCodeName, model.result.tenancyName);
                    }
                }));

            req.Send();
        }

        public delegate void OnGetRoleInfoRequestFinishedDelegate(string roleName);

        /// <summary>
        /// The response's result is a plain string, which is handed to the callback as the role
        /// name.
        /// </summary>
        public void GetRoleInfo(int roleId, OnGetRoleInfoRequestFinishedDelegate callback)
        {
            var req = NewGetHttpRequest(
                $"/api/services/app/Tenant/GetRoleInfo?roleId={roleId}",
                NetworkHandler.Register(delegate(HTTPRequest request, HTTPResponse response)
                {
                    if (response != null && response.IsSuccess)
                    {
                        var json = response.DataAsText;
                        var model = JsonConvert.DeserializeObject<GetRoleInfoResponseModel>(json);
                        if (model != null) callback?.Invoke(model.result);
                    }
                }));

            req.Send();
        }

        public delegate void OnGetOrganizationalUnitRequestFinishedDelegate(string orgUnitName);

        /// <summary>
        /// Parses with the role-info model. The callback receives the plain string result.
        /// </summary>
        public void GetOrganizationalUnitInfo(int orgUnitId, OnGetOrganizationalUnitRequestFinishedDelegate callback)
        {
            var req = NewGetHttpRequest(
                $"/api/services/app/Tenant/GetOrganizationalUnitInfo?orgUnitId={orgUnitId}",
                NetworkHandler.Register(delegate(HTTPRequest request, HTTPResponse response)
                {
                    if (response != null && response.IsSuccess)
                    {
                        var json = response.DataAsText;
                        var model = JsonConvert.DeserializeObject<GetRoleInfoResponseModel>(json);
                        if (model != null) callback?.Invoke(model.result);
                    }
                }));

            req.Send();
        }

        /// <summary>
        /// Any theme other than Dark yields "light". The path has no leading slash.
        /// </summary>
        public string GetTenantLogoUrl(int tenantId, LogoTheme logoColor)
        {
            string palette = logoColor switch
            {
                LogoTheme.Dark => "dark",
                _ => "light"
            };


            // No request is made here; the method only builds a URL. For tenant 7 and
            // LogoTheme.Dark it returns baseUrl followed by
            // "TenantCustomization/GetTenantLogo/dark/7". Whatever fetches that URL gets no tenant
            // or bearer headers from this class.
            return _baseUrl + string.Format("TenantCustomization/GetTenantLogo/{0}/{1}", palette, tenantId);
        }


        /// <summary>
        /// Nested in the client, so callers name it DorvorioApiClient.LogoTheme.
        /// </summary>
        public enum LogoTheme
        {
            Dark,
            Light
        }

        /// <summary>
        /// Calls existed(true) when the content is found. When the lookup returns a non-success
        /// status, it creates the content and then calls existed(false), whatever the create
        /// response was. A success status whose body reports success = false calls neither.
        /// </summary>
        private void CreateIfNotExist(Guid id, string contentType, Action<bool> existed)
        {
            // The lookup goes through GetContent, which builds it with the current tenant and
            // token.
            GetContent(id, NetworkHandler.Register(delegate(HTTPRequest request, HTTPResponse response)
            {
                if (response != null)
                {
                    if (response.IsSuccess)
                    {
                        var model = JsonConvert.DeserializeObject<GetSingleContentModel>(response.DataAsText);
                        // When success is false nothing is called back, so a caller such as
                        // CreateAndAddToCosmos never starts its upload in that case.
                        if (model.success)
                        {
                            existed(true);
                            return;
                        }
                    }
                    else
                    {
                        // The create result is not inspected. existed(false) runs first, and then
                        // the status code and message are only logged.
                        CreateContent(id, contentType,
                            delegate(HTTPRequest req2, HTTPResponse res2)
                            {
                                existed(false);
                                Debug.Log(
                                    $"Create request for {contentType} with ContentId {id} returned with status code {res2.StatusCode} and message {res2.Message}.");
                            });
                    }
                }
                else
                {
                    // Here response is null.
                    Debug.Log(response.FormatMessage());
                }
            }));
        }

        /// <summary>
        /// The two false flags are passed to CreateContentModel unchanged.
        /// </summary>
        public void CreateContent(Guid id, string contentType, OnRequestFinishedDelegate callback)
        {
            // Guid.ToString() gives the hyphenated 36-character form, and that string is the id
            // the create body carries.
            var body = JsonConvert.SerializeObject(new CreateContentModel(id.ToString(), contentType, false, false));
            var req = NewPostHttpRequest("/api/services/app/Content/Create", NetworkHandler.Register(callback));
            req.RawData = new UTF8Encoding().GetBytes(body);
            req.Send();
        }

        public void GetUserNotifications(int maxResultCount, OnRequestFinishedDelegate callback)
        {
            // maxResultCount is sent as given. The client applies no bound of its own.
            var req = NewGetHttpRequest(
                $"/api/services/app/Notification/GetUserNotifications?MaxResultCount={maxResultCount}", NetworkHandler.Register(callback));
            req.Send();
        }

        /// <summary>
        /// The POST has no body, so Content-Length is set to 0 explicitly.
        /// </summary>
        public void MarkAllNotificationsAsRead(OnRequestFinishedDelegate callback)
        {
            var req = NewPostHttpRequest("/api/services/app/Notification/SetAllNotificationsAsRead", NetworkHandler.Register(callback));
            req.AddHeader("Content-Length", "0");
            req.Send();
        }

        public void MarkNotificationsAsRead(Guid notificationId, OnRequestFinishedDelegate callback)
        {
            var req = NewPostHttpRequest("/api/services/app/Notification/SetNotificationAsRead", NetworkHandler.Register(callback));
            // The body is the IdReference serialized to JSON, naming the one notification to mark.
            var body = JsonConvert.SerializeObject(new IdReference(notificationId));
            req.RawData = new UTF8Encoding().GetBytes(body);
            req.Send();
        }

        /// <summary>
        /// The upload waits for the existence check but runs whether the content already existed or
        /// was just created. The flag itself is ignored.
        /// </summary>
        public void CreateAndAddToCosmos(Guid id, string contentType, byte[] data, string fileName,
            OnRequestFinishedDelegate callback)
        {
            CreateIfNotExist(id, contentType, existed => { AddToCosmos(id, fileName, data, callback); });
        }

        /// <summary>
        /// Multipart upload, so no JSON content-type header is set. The file name is put into the
        /// query unescaped.
        /// </summary>
        public void AddToCosmos(Guid id, string fileName, byte[] data, OnRequestFinishedDelegate callback)
        {
            // Like Upload, this request is built by hand with a path that has no leading "/".
            // Building it by hand avoids the JSON content-type header the builders would add to a
            // multipart body.
            var uri = _baseUrl + string.Format("api/services/app/Content/AddToCosmos?Id={0}&fileName={1}", id, fileName);
            var request = new HTTPRequest(new Uri(uri), HTTPMethods.Post, NetworkHandler.Register(callback));
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            // The data becomes a form part named "file" that carries the given file name.
            request.AddBinaryData("file", data, fileName, "multipart/form-data");
            request.Send();
        }

        public void DeleteContent(Guid id, OnRequestFinishedDelegate callback)
        {
            var req = NewDeleteHttpRequest($"/api/services/app/Content/Delete?Id={id}", NetworkHandler.Register(callback));
            req.Send();
        }

        public void GetCosmosItemsFromName(string assetName, OnRequestFinishedDelegate callback)
        {
            // The asset name goes into the query as given, without escaping.
            var url = "/api/services/app/Content/GetAllCosmosItemsWithName" + "?assetName=" + assetName;
            NewGetHttpRequest(url, callback).Send();
        }

        /// <summary>
        /// Wraps the callback so the caller's id travels with the response.
        /// </summary>
        public void GetCosmosItemsFromName(string assetName, Guid id, OnRequestWithIdFinishedDelegate callback)
        {
            var url = "/api/services/app/Content/GetAllCosmosItemsWithName" + "?assetName=" + assetName;
            // The builder registers this lambda, not the caller's delegate, and callback?.Invoke
            // tolerates a null callback. Each call captures its own id.
            NewGetHttpRequest(url, (HTTPRequest req, HTTPResponse res) => { callback?.Invoke(req, res, id); }).Send();
        }

        public void DeleteCosmosItem(Guid id, string contentType, string fileName, OnRequestFinishedDelegate callback)
        {
            // The id, content type and file name all go into the query string as given.
            var req = NewDeleteHttpRequest(
                $"/api/services/app/Content/DeleteCosmosFile?Id={id}&contentType={contentType}&fileName={fileName}",
                NetworkHandler.Register(callback));
            req.Send();
        }

        public void GetFile(Guid id, string fileName, OnRequestFinishedDelegate callback)
        {
            var req = NewGetHttpRequest($"/api/services/app/Content/GetFile?id={id}&fileName={fileName}",
                NetworkHandler.Register(callback));
            req.Send();
        }

        /// <summary>
        /// Writes the document reference as JSON into the content's DocRef file. The extension is
        /// taken from documentName, for example "report.pdf" gives ".pdf".
        /// </summary>
        public void CreateAndUploadFileToContentMapping(Guid contentId, 
            string referenceContentType,
            Guid referenceContentId, 
            string referenceDataType,
            string referenceContentName, 
            string documentName,
            string documentUrl,
            string documentTag, 
            string documentSource, 
            OnRequestFinishedDelegate callback)
        {
            // Path.GetExtension keeps the dot and returns "" for a name without one, so "readme"
            // gives an empty extension.
            var extension = Path.GetExtension(documentName);
            var docRef = new DocumentReference(referenceContentType, referenceContentId, referenceDataType, referenceContentName, documentName,
                documentUrl, extension, documentTag, documentSource);

            var jsonObject = JsonConvert.SerializeObject(docRef);
            var bytes = Encoding.UTF8.GetBytes(jsonObject);
            // The reference is stored as a file of contentId under the DocRef file name.
            // DeleteFileAndFileRef removes it by that same name.
            AddToCosmos(contentId, FileNameConstants.DocRef, bytes, callback);
        }

        public void GetAllContentOfType(string contentType, OnRequestFinishedDelegate callback)
        {
            var path = "/api/services/app/Content/GetAllContentOfType" + "?ContentType=" + contentType;
            var req = NewGetHttpRequest(path, NetworkHandler.Register(callback));
            req.Send();
        }

        public void GetContent(Guid id, OnRequestFinishedDelegate callback)
        {
            // Used by CreateIfNotExist for its existence check. The callback goes through the
            // builder and so is registered there.
            NewGetHttpRequest($"/api/services/app/Content/Get?id={id}", callback).Send();
        }

        public void GetList(List<Guid> ids, OnRequestFinishedDelegate callback)
        {
            var req = NewPostHttpRequest("/api/services/app/Content/ContentList", callback);
            // A List<Guid> serializes as a bare JSON array of id strings, and that array is the
            // whole body.
            var requestBody = JsonConvert.SerializeObject(ids);
            var encodedBody = Encoding.UTF8.GetBytes(requestBody);
            req.RawData = encodedBody;
            req.Send();
        }

        public void GetListCosmosItems(List<Guid> ids, OnRequestFinishedDelegate callback)
        {
            var req = NewPostHttpRequest("/api/services/app/Content/CosmosItemsList", callback);
            // Same bare-array body as GetList; only the endpoint differs.
            var requestBody = JsonConvert.SerializeObject(ids);
            var encodedBody = Encoding.UTF8.GetBytes(requestBody);
            req.RawData = encodedBody;
            req.Send();
        }
        
        /// <summary>
        /// The body holds the content type and the id list in one DTO.
        /// </summary>
        public void GetRawDataItemList(string contentType, List<Guid> ids, OnRequestFinishedDelegate callback)
        {
            // Unlike GetList, the ids are wrapped together with the content type in one object.
            var requestBody = new ContentTypeAndGuidListDto(contentType, ids);

            
            var req = NewPostHttpRequest("/api/services/app/Content/RawDataForContentList", 
                callback);
            var requestBodyString = JsonConvert.SerializeObject(requestBody);
            var encodedBody = Encoding.UTF8.GetBytes(requestBodyString);
            req.RawData = encodedBody;
            req.Send();
        }

        /// <summary>
        /// Results are only logged. Nothing is returned to the caller.
        /// </summary>
        public void GetAllContent()
        {
            NewGetHttpRequest("/api/services/app/Content/GetAll", OnGetAllContentComplete).Send();
        }

        private void OnGetAllContentComplete(HTTPRequest request, HTTPResponse response)
        {
            // Assumes the root object's first property holds the content array, whatever its name.
            // Each entry needs "id" and "files".
            var json = JObject.Parse(response.DataAsText);

            // First() throws when the root object has no properties, so an empty "{}" body ends
            // the handler with an exception.
            var property = json.Properties().First();
            var array = property.Value;

            var contents = new List<Content>();
            foreach (var contentFile in array)
            {
                // Null entries in the array are skipped rather than parsed.
                if (contentFile == null) continue;
                var content = new Content(contentFile["id"].ToString());

                if (contentFile["files"].Any())
                {
                    foreach (var file in contentFile["files"])
                    {
                        // ToString() on a string token gives its plain value, which becomes the
                        // ContentFile's name and URL.
                        var fileName = file["fileName"].ToString();
                        var url = file["url"].ToString();
                        content.Files.Add(new ContentFile(fileName, url));
                    }
                }

                contents.Add(content);
            }

            // Only file names are written to the log. Ids and URLs are collected but never output.
            foreach (var content in contents)
            {
                foreach (var file in content.Files)
                {
                    Debug.Log(file.FileName);
                }
            }
        }

        /// <summary>
        /// A download link valid for 10 minutes by default.
        /// </summary>
        public void GetDownloadUrl(Guid id, string fileName, OnRequestFinishedDelegate callback)
        {
            GetDownloadUrl(id, fileName, 10, callback);
        }

        public void GetDownloadUrl(Guid id, string fileName, int minutes, OnRequestFinishedDelegate callback)
        {
            // minutes is sent as given; the overload above passes 10.
            NewGetHttpRequest(
                $"/api/services/app/Content/GetDownloadUrl?Id={id}&fileName={fileName}&minutes={minutes}", callback).Send();
        }

        public void GetAllCosmosItemsOfType(string contentType, OnRequestFinishedDelegate callback)
        {
            var path = "/api/services/app/Content/GetAllCosmosItemsOfType" + "?contentType=" + contentType;
            NewGetHttpRequest(path, callback).Send();
        }


        /// <summary>
        /// "%" must be replaced first. Otherwise the "%" in each later escape would be escaped
        /// again. For example, "a/b?c=1" becomes "a%2Fb%3Fc%3D1", which keeps the inner URL from
        /// splitting the outer query.
        /// </summary>
        public string CleanUrl(string url)
        {
            // Characters outside these six, such as "#", "+" and spaces, pass through unchanged.
            return url
                .Replace("%", "%25")
                .Replace(":", "%3A")
                .Replace("/", "%2F")
                .Replace("?", "%3F")
                .Replace("=", "%3D")
                .Replace("&", "%26");
        }

        /// <summary>
        /// Requests a thumbnail of the image at the given url, resized to the target width.
        /// </summary>
        /// <param name="url">The full URI including the dynamic Sas token.</param>
        /// <param name="targetWidth">The desired width of the image</param>
        /// <param name="callback">The method that handles the response.</param>
        public void GetThumbnailFromUrl(string url, int targetWidth, OnRequestFinishedDelegate callback)
        {
            // The URL already carries its own query, so it is escaped with CleanUrl to nest it as
            // a single parameter.
            var path = $"api/services/app/Content/GetThumbnailFromUrl?Uri={CleanUrl(url)}&TargetWidth={targetWidth}";
            // Built by hand rather than with NewGetHttpRequest so that it can send a text/plain
            // content type. The tenant and bearer headers are added the same way the builders add
            // them.
            var request = new HTTPRequest(new Uri(_baseUrl + path), HTTPMethods.Get,
                NetworkHandler.Register(callback));
            request.AddHeader("content-type", "text/plain");
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.Send();
        }

        public void DeleteFile(Guid id, string fileName, OnRequestFinishedDelegate callback)
        {
            NewDeleteHttpRequest($"/api/services/app/Content/DeleteFile?Id={id}&fileName={fileName}", callback).Send();
        }

        /// <summary>
        /// Both deletes are sent at once without ordering, and the same callback is invoked once
        /// per request.
        /// </summary>
        public void DeleteFileAndFileRef(Guid id, OnRequestFinishedDelegate callback)
        {
            DeleteCosmosItem(id, ContentTypeConstants.DocRef, FileNameConstants.DocRef, callback);
            DeleteContent(id, callback);
        }

        /// <summary>
        /// The first id fills the contentIds= already in the path, and each later id adds
        /// "&amp;contentIds=". For ids A and B this gives "contentIds=A&amp;contentIds=B". An empty
        /// list sends "contentIds=" with no value.
        /// </summary>
        public void GetShapefileDownloadUrl(List<Guid> ids, string fileName, OnRequestFinishedDelegate callback)
        {
            var arg = "";
            
            for (var i = 0; i < ids.Count; i++)
            {
                var id = ids[i];
                if (i == 0)
                {
                    arg += $"{id}";
                    continue;
                }
                
                arg += $"&contentIds={id}";
            }
            
            // The file name follows the id list in the query and is appended as given.
            NewGetHttpRequest(
                $"/api/services/app/Content/GetShapefileDownloadUrl?contentIds={arg}&fileName={fileName}",
                callback).Send();
        }


        public void Search(SearchFilterDto filter, OnRequestFinishedDelegate callback)
        {
            // The whole SearchFilterDto is serialized as the body. GetFilterDataForContent,
            // GetInfoPanelDataForContent and GetRawDataForContent all end here.
            var jsonBody = JsonConvert.SerializeObject(filter);
            var req = NewPostHttpRequest("/api/services/app/ContentFilter/Search", callback);
            req.RawData = new UTF8Encoding().GetBytes(jsonBody);
            req.Send();
        }

        public void Filter(QueryParameterDto[] query, OnRequestFinishedDelegate callback)
        {
            // The query array itself is the body, without the wrapper object that Search uses.
            var jsonBody = JsonConvert.SerializeObject(query);
            var req = NewPostHttpRequest("/api/services/app/ContentFilter/Filter", callback);
            req.RawData = new UTF8Encoding().GetBytes(jsonBody);
            req.Send();
        }

        public void GenericFilter(QueryParameterDto[] query, OnRequestFinishedDelegate callback)
        {
            // Same body as Filter; only the endpoint differs.
            var jsonBody = JsonConvert.SerializeObject(query);
            var req = NewPostHttpRequest("/api/services/app/ContentFilter/GenericFilter", callback);
            req.RawData = new UTF8Encoding().GetBytes(jsonBody);
            req.Send();
        }

        /// <summary>
        /// Finds the FilterData content linked to contentId. Both conditions are ANDed.
        /// </summary>
        public void GetFilterDataForContent(Guid contentId, OnRequestFinishedDelegate callback)
        {
            // GetInfoPanelDataForContent and GetRawDataForContent use the same two-condition
            // shape. Only the ContentType value changes.
            var filter = new[]
            {
                new QueryParameterDto("AND", "ContentType", "=",
                    ContentTypeConstants.FilterData),
                new QueryParameterDto("AND", "ReferenceContentId", "=",
                    contentId)
            };
            var searchDto = new SearchFilterDto(filter);

            // Going through Search means the callback is registered by NewPostHttpRequest.
            Search(searchDto, callback);
        }

        public void GetInfoPanelDataForContent(Guid contentId, OnRequestFinishedDelegate callback)
        {
            var filter = new[]
            {
                new QueryParameterDto("AND", "ContentType", "=",
                    ContentTypeConstants.InfoPanel),
                new QueryParameterDto("AND", "ReferenceContentId", "=",
                    contentId)
            };
            var searchDto = new SearchFilterDto(filter);

            Search(searchDto, callback);
        }

        /// <summary>
        /// Raw data is stored under the content type with "Raw" appended, for example "Surface"
        /// becomes "SurfaceRaw".
        /// </summary>
        public void GetRawDataForContent(string contentType, Guid contentId, OnRequestFinishedDelegate callback)
        {
            var filter = new[]
            {
                new QueryParameterDto("AND", "ContentType", "=",
                    contentType + "Raw"),
                new QueryParameterDto("AND", "ReferenceContentId", "=",
                    contentId)
            };
            var searchDto = new SearchFilterDto(filter);

            Search(searchDto, callback);
        }

        /// <summary>
        /// Reads the whole file into memory. File.ReadAllBytes throws if the path is missing. The
        /// upload uses the file's own name.
        /// </summary>
        public void Upload(Guid id, string filePath, OnRequestFinishedDelegate callback)
        {
            // Path.GetFileName keeps only the last segment, so "data/maps/area.tif" uploads as
            // "area.tif".
            var name = Path.GetFileName(filePath);
            // Get file as byte array.
            var fileAsBytes = File.ReadAllBytes(filePath);

            Upload(id, fileAsBytes, name, callback);
        }

        /// <summary>
        /// Here the path is used only for reading. The upload name is the fileName argument.
        /// </summary>
        public void Upload(Guid id, string filePath, string fileName, OnRequestFinishedDelegate callback)
        {
            // Get file as byte array.
            var fileAsBytes = File.ReadAllBytes(filePath);

            Upload(id, fileAsBytes, fileName, callback);
        }

        /// <summary>
        /// The id is sent both in the query and as a form field.
        /// </summary>
        public void Upload(Guid id, byte[] fileAsBytes, string fileName, OnRequestFinishedDelegate callback)
        {
            // Built by hand for a multipart body, so no JSON content-type header is set. The path
            // has no leading "/".
            var request = new HTTPRequest(new Uri(_baseUrl + string.Format("api/services/app/Content/Upload?id={0}", id)),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);

            request.AddField("Id", id.ToString());
            request.AddBinaryData("file",
                fileAsBytes, fileName,
                "multipart/form-data");

            request.Send();
        }

        public void UpdateContent(Result model, OnRequestFinishedDelegate callback)
        {
            // The whole Result model is serialized and sent with PUT through NewPutHttpRequest, so
            // it goes out with the JSON Patch content type.
            var jsonModel = JsonConvert.SerializeObject(model);
            var req = NewPutHttpRequest("/api/services/app/Content/Update", NetworkHandler.Register(callback));
            req.RawData = new UTF8Encoding().GetBytes(jsonModel);
            req.Send();
        }

        /// <summary>
        /// The callback is not registered with NetworkHandler, unlike most requests.
        /// </summary>
        public void UploadUnityPreferenceFile(string email, string fileName, byte[] fileBytes,
            OnRequestFinishedDelegate callback)
        {
            // The raw callback goes straight to HTTPRequest, so NetworkHandler never sees it. The
            // email and file name travel as form fields beside the file part.
            var request = new HTTPRequest(new Uri(_baseUrl + "/api/services/app/Content/UploadUnityPreferenceFile"),
                HTTPMethods.Post, callback);
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.AddField("email", email);
            request.AddField("fileName", fileName);

            request.AddBinaryData("file", fileBytes, fileName, "multipart/form-data");

            request.Send();
        }

        public void GetUnityPreferencesFile(string email, string fileName, OnRequestFinishedDelegate callback)
        {
            // Only the email is escaped; the file name goes into the query as given. The callback
            // is passed straight to HTTPRequest, as in UploadUnityPreferenceFile.
            var request =
                new HTTPRequest(
                    new Uri(_baseUrl + $"/api/services/app/Content/GetUnityPreferenceFile?email={Uri.EscapeDataString(email)}&fileName={fileName}"),
                    HTTPMethods.Get, callback);

            request.AddHeader("content-type", "application/json");
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.Send();
        }

        public void DeleteUnityPreferencesFile(string email, string fileName, OnRequestFinishedDelegate callback)
        {
            // Sends the email and file name twice, once in the query and again as form fields. The
            // callback is not registered with NetworkHandler.
            var request =
                new HTTPRequest(
                    new Uri(_baseUrl + $"/api/services/app/Content/DeleteUnityPreferenceFile?email={Uri.EscapeDataString(email)}&fileName={fileName}"),
                    HTTPMethods.Delete, callback);

            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.AddField("email", email.ToString());
            request.AddField("fileName", fileName.ToString());

            request.Send();
        }

        /// <summary>
        /// The response is only logged. No callback is offered.
        /// </summary>
        public void ToggleUseDataAccessLayer(bool use)
        {
            // Both branches post with no body and only log response.Message. The flag only picks
            // the endpoint.
            if (use)
                NewPostHttpRequest("api/services/app/Content/EnableContentPermission",
                    delegate(HTTPRequest request, HTTPResponse response)
                    {
                        Debug.Log(response.Message);
                    }).Send();
            else
                NewPostHttpRequest("api/services/app/Content/DisableContentPermission",
                    delegate(HTTPRequest request, HTTPResponse response)
                    {
                        Debug.Log(response.Message);
                    }).Send();
        }

        public void GetAllPermissionsForContent(Guid contentId, OnRequestFinishedDelegate callback)
        {
            var path = $"api/services/app/Content/GetAllPermissionsForContent?id={contentId}";
            NewGetHttpRequest(path, callback).Send();
        }

        public void GetMyPermissionsForContent(Guid contentId, OnRequestFinishedDelegate callback)
        {
            var path = $"api/services/app/Content/GetMyPermissionsForContent?id={contentId}";
            NewGetHttpRequest(path, callback).Send();
        }

        public void PublicContentPermissions_Create(Guid contentId, OnRequestFinishedDelegate callback)
        {
            // Unlike the tenant, user, role and organization-unit calls, this body holds only the
            // content id.
            var path = "api/services/app/PublicContentPermissions/CreateOrEdit";
            var body = new CreatePublicContentPermissionModel(contentId);
            var req = NewPostHttpRequest(path, callback);

            var stringBody = JsonConvert.SerializeObject(body);
            req.RawData = new UTF8Encoding().GetBytes(stringBody);

            req.Send();
        }

        public void TenantContentPermissions_Create(bool canWrite, bool isAdmin, int tenantId, Guid contentId,
            OnRequestFinishedDelegate callback)
        {
            // Create and Update post to the same CreateOrEdit endpoint. Update differs only in
            // sending a model that also carries permissionId.
            var path = "api/services/app/TenantContentPermissions/CreateOrEdit";
            var body = new CreateTenantContentPermissionModel(canWrite, isAdmin, tenantId, contentId);
            var req = NewPostHttpRequest(path, callback);

            var stringBody = JsonConvert.SerializeObject(body);
            req.RawData = new UTF8Encoding().GetBytes(stringBody);

            req.Send();
        }

        public void TenantContentPermissions_Update(bool canWrite, bool isAdmin, int tenantId, Guid contentId,
            Guid permissionId, OnRequestFinishedDelegate callback)
        {
            var path = "api/services/app/TenantContentPermissions/CreateOrEdit";
            var body = new UpdateTenantContentPermissionModel(canWrite, isAdmin, tenantId, contentId, permissionId);
            var req = NewPostHttpRequest(path, callback);

            var stringBody = JsonConvert.SerializeObject(body);
            req.RawData = new UTF8Encoding().GetBytes(stringBody);

            req.Send();
        }

        public void TenantContentPermissions_Delete(Guid permissionId, OnRequestFinishedDelegate callback)
        {
            // Deletes one permission by its own id. DeleteTenantPermission below names the content
            // and tenant pair instead.
            var path = $"api/services/app/TenantContentPermissions/Delete?Id={permissionId}";
            NewDeleteHttpRequest(path, callback).Send();
        }

        public void TenantContentPermissions_DeleteTenantPermission(Guid contentId, int tenantId,
            OnRequestFinishedDelegate callback)
        {
            // Both ids travel in the query, and the request has no body.
            var path = $"api/services/app/TenantContentPermissions/DeleteTenantPermission?contentId={contentId}&tenantId={tenantId}";
            NewDeleteHttpRequest(path, callback).Send();
        }

        public void UserContentPermissions_Create(bool canWrite, bool isAdmin, int userId, Guid contentId,
            OnRequestFinishedDelegate callback)
        {
            // Same Create/Update split as the tenant permissions, with a user id in place of the
            // tenant id.
            var path = "api/services/app/UserContentPermissions/CreateOrEdit";
            var body = new CreateUserContentPermissionModel(canWrite, isAdmin, userId, contentId);
            var req = NewPostHttpRequest(path, callback);

            var stringBody = JsonConvert.SerializeObject(body);
            req.RawData = new UTF8Encoding().GetBytes(stringBody);

            req.Send();
        }

        public void UserContentPermissions_Update(bool canWrite, bool isAdmin, int userId, Guid contentId,
            Guid permissionId, OnRequestFinishedDelegate callback)
        {
            var path = "api/services/app/UserContentPermissions/CreateOrEdit";
            var body = new UpdateUserContentPermissionModel(canWrite, isAdmin, userId, contentId, permissionId);
            var req = NewPostHttpRequest(path, callback);

            var stringBody = JsonConvert.SerializeObject(body);
            req.RawData = new UTF8Encoding().GetBytes(stringBody);

            req.Send();
        }

        public void UserContentPermissions_Delete(Guid permissionId, OnRequestFinishedDelegate callback)
        {
            var path = $"api/services/app/UserContentPermissions/Delete?Id={permissionId}";
            NewDeleteHttpRequest(path, callback).Send();
        }

        public void UserContentPermissions_DeleteUserPermission(Guid contentId, int userId,
            OnRequestFinishedDelegate callback)
        {
            var path = $"api/services/app/UserContentPermissions/DeleteUserPermission?contentId={contentId}&userId={userId}";
            NewDeleteHttpRequest(path, callback).Send();
        }

        public void OrganizationalUnitContentPermission_Create(bool canWrite, bool isAdmin, int orgUnitId,
            Guid contentId,
            OnRequestFinishedDelegate callback)
        {
            // This path and the role paths start with "/", while the other permission paths do
            // not, so the form of baseUrl decides where each one lands.
            var path = "/api/services/app/OrganizationUnitContentPermissions/CreateOrEdit";
            var body = new CreateOrganizationUnitContentPermissionModel(canWrite, isAdmin, orgUnitId, contentId);
            var req = NewPostHttpRequest(path, callback);

            var stringBody = JsonConvert.SerializeObject(body);
            req.RawData = new UTF8Encoding().GetBytes(stringBody);

            req.Send();
        }

        public void OrganizationalUnitContentPermission_Delete(Guid permissionId, OnRequestFinishedDelegate callback)
        {
            // Deletes by permission id. The call below targets the content and organization unit
            // pair instead.
            var path = $"api/services/app/OrganizationUnitContentPermissions/Delete?Id={permissionId}";
            NewDeleteHttpRequest(path, callback).Send();
        }

        public void OrganizationalUnitContentPermission_DeleteOrganizationUnitPermission(Guid contentId, int orgUnitId,
            OnRequestFinishedDelegate callback)
        {
            // The method's orgUnitId is sent under the query name organizationUnitId.
            var path =
                $"api/services/app/OrganizationUnitContentPermissions/DeleteOrganizationUnitPermission?contentId={contentId}&organizationUnitId={orgUnitId}";
            NewDeleteHttpRequest(path, callback).Send();
        }

        public void RoleContentPermission_Create(bool canWrite, bool isAdmin, int roleId, Guid contentId,
            OnRequestFinishedDelegate callback)
        {
            // Same Create/Update split on CreateOrEdit as the other permission groups, here keyed
            // by roleId.
            var path = "/api/services/app/RoleContentPermissions/CreateOrEdit";
            var body = new CreateRoleContentPermissionModel(canWrite, isAdmin, roleId, contentId);
            var req = NewPostHttpRequest(path, callback);

            var stringBody = JsonConvert.SerializeObject(body);
            req.RawData = new UTF8Encoding().GetBytes(stringBody);

            req.Send();
        }

        public void RoleContentPermission_Update(bool canWrite, bool isAdmin, int roleId, Guid contentId,
            Guid permissionId, OnRequestFinishedDelegate callback)
        {
            var path = "/api/services/app/RoleContentPermissions/CreateOrEdit";
            var body = new UpdateRoleContentPermissionModel(canWrite, isAdmin, roleId, contentId, permissionId);
            var req = NewPostHttpRequest(path, callback);

            var stringBody = JsonConvert.SerializeObject(body);
            req.RawData = new UTF8Encoding().GetBytes(stringBody);

            req.Send();
        }

        public void RoleContentPermission_Delete(Guid permissionId, OnRequestFinishedDelegate callback)
        {
            var path = $"api/services/app/RoleContentPermissions/Delete?Id={permissionId}";
            NewDeleteHttpRequest(path, callback).Send();
        }

        public void RoleContentPermission_DeleteRolePermission(Guid contentId, int roleId,
            OnRequestFinishedDelegate callback)
        {
            var path = $"api/services/app/RoleContentPermissions/DeleteRolePermission?contentId={contentId}&roleId={roleId}";
            NewDeleteHttpRequest(path, callback).Send();
        }

        /// <summary>
        /// Goes to an absolute URL without tenant or authorization headers.
        /// </summary>
        public void GetContentFromUrl(string url, OnRequestFinishedDelegate callback)
        {
            // new Uri throws UriFormatException when url is relative or malformed, before any
            // request is built.
            var request = new HTTPRequest(new Uri(url), HTTPMethods.Get, NetworkHandler.Register(callback));
            request.Send();
        }

        /// <summary>
        /// The four builders differ only in method and content type. Each adds the tenant and
        /// bearer headers from the current stored state and leaves sending to the caller.
        /// </summary>
        public HTTPRequest NewGetHttpRequest(string path, OnRequestFinishedDelegate callback)
        {
            // A GET still gets a JSON content-type header, although the builder adds no body.
            var request = new HTTPRequest(new Uri(_baseUrl + path), HTTPMethods.Get,
                NetworkHandler.Register(callback));
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            return request;
        }

        public HTTPRequest NewPostHttpRequest(string path, OnRequestFinishedDelegate callback)
        {
            // Used for the JSON POSTs in this class. The caller sets RawData, if any, before
            // calling Send.
            var request = new HTTPRequest(new Uri(_baseUrl + path), HTTPMethods.Post,
                NetworkHandler.Register(callback));
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            return request;
        }

        public HTTPRequest NewDeleteHttpRequest(string path, OnRequestFinishedDelegate callback)
        {
            // Callers of this builder in this class put all their parameters in the query.
            var request = new HTTPRequest(new Uri(_baseUrl + path), HTTPMethods.Delete,
                NetworkHandler.Register(callback));
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            return request;
        }

        public HTTPRequest NewPutHttpRequest(string path, OnRequestFinishedDelegate callback)
        {
            // Used only by UpdateContent.
            var request = new HTTPRequest(new Uri(_baseUrl + path), HTTPMethods.Put,
                NetworkHandler.Register(callback));
            // PUT bodies are declared as JSON Patch.
            request.AddHeader("content-type", "application/json-patch+json");
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            return request;
        }

        /// <summary>
        /// Targets a separate host, not baseUrl, and authenticates with its own header instead of
        /// the bearer token. The field name is upper-cased before sending.
        /// </summary>
        public void GetLicenseesForField(string fieldName, OnRequestFinishedDelegate callback)
        {
            // ToUpper uses the current culture, so letters such as "i" can upper-case differently
            // depending on the device locale. The field name is not escaped.
            var request = new HTTPRequest(new Uri("https://fieldlicensing.example/api/dorvorio/GetLicenseesForField" + $"?fieldName={fieldName.ToUpper()}"), HTTPMethods.Get, NetworkHandler.Register(callback));
            request.AddHeader("content-type", "application/json");
            // This header takes the place of the tenant and bearer headers sent to baseUrl.
            request.AddHeader("X-Dorvorio-Header", _externalApiToken);
            request.Send();
        }

        /// <summary>
        /// The prospect's members become the Feature properties. The duplicated "geometry" entry is
        /// removed because the polygon is already the Feature's geometry.
        /// </summary>
        public void CreateOrUpdateProspect(INpdProspect prospect, string tag, string source, Country countryCode, string fileName,
            OnRequestFinishedDelegate callback)
        {
            // Interpolating the Country enum writes the member name, not its number. The tag and
            // source are inserted as given.
            var request = new HTTPRequest(
                new Uri(_baseUrl + "api/services/app/Content/CreateOrUpdateProspect" + $"?tag={tag}&source={source}&countryCode={countryCode}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            var geoJson = new Feature(prospect.GetPolygon(),
                prospect);
            // Remove returns false instead of throwing when the key is absent, so a prospect
            // without a geometry member passes through unchanged.
            geoJson.Properties.Remove("geometry");
            var jsonObject = JsonConvert.SerializeObject(geoJson);
            var bytes = Encoding.UTF8.GetBytes(jsonObject);

            // The Feature JSON is sent as a file part, not as a request body.
            request.AddBinaryData("file", bytes, fileName,
                "multipart/form-data");

            request.Send();
        }

        public void CreateOrUpdateApplicationArea(IApplicationArea area, string tag, string source, string fileName,
            OnRequestFinishedDelegate callback)
        {
            // Mirrors CreateOrUpdateProspect with a multipolygon geometry and no country code in
            // the query.
            var request = new HTTPRequest(
                new Uri(_baseUrl + "api/services/app/Content/CreateOrUpdateApplicationArea" + $"?tag={tag}&source={source}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);

            var geojson = new Feature(area.GetMultiPolygon(),
                area);
            // Removed for the same reason as in CreateOrUpdateProspect: the multipolygon is
            // already the Feature's geometry.
            geojson.Properties.Remove("geometry");
            var jsonObject = JsonConvert.SerializeObject(geojson);
            var bytes = Encoding.UTF8.GetBytes(jsonObject);

            request.AddBinaryData("file", bytes, fileName,
                "multipart/form-data");

            request.Send();
        }
        /// <summary>
        /// The GeoJSON is zipped as "&lt;name&gt;.txt" and uploaded as "&lt;name&gt;.zip".
        /// </summary>
        public void CreateOrUpdateSurface(ISurface surface, OnRequestFinishedDelegate callback)
        {
            // There is no query string, so the surface name reaches the server only through the
            // zip file names.
            var request = new HTTPRequest(
                new Uri(_baseUrl + "api/services/app/Content/CreateOrUpdateSurface"),
                HTTPMethods.Post, NetworkHandler.Register(callback));  
            
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);

            var geojson = new Feature(surface.GetMultiPolygon(),
                surface);
            geojson.Properties.Remove("geometry");
            var jsonObject = JsonConvert.SerializeObject(geojson);
            var bytes = DataManagerFactory.GetSurfaceManager().CreateZipFromText(jsonObject, surface.Name + ".txt");

            request.AddBinaryData("file", bytes, surface.Name + ".zip",
                "multipart/form-data");

            request.Send();
        }
        /// <summary>
        /// The boundary is sent as a JSON string inside the query. The hemisphere is always sent as
        /// false.
        /// </summary>
        public void SurfaceHeightMapHillShadeFromGdal(byte[] originalImagePng, ISurface newSurface2d, OnRequestFinishedDelegate callback)
        {
            var surfaceBounds = JsonConvert.SerializeObject(newSurface2d.SurfaceCoordinateUtilities.SurfaceBoundaries);
            var request = new HTTPRequest(
                new Uri(_baseUrl +
                        $"api/services/app/Content/ConvertSurfaceMercatorHillShade?utmZone={newSurface2d.UtmZone}&isSouthernHemisphere={false}&surfaceBoundary={surfaceBounds}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);  
            // The image part is named "surfacePng", not "file" as in the content uploads.
            request.AddBinaryData("surfacePng", originalImagePng, newSurface2d.Name + ".png",
                "multipart/form-data");

            request.Send();
        }
        
        /// <summary>
        /// The hillshade numbers are formatted with the current culture here. The Zip variant uses
        /// the invariant culture.
        /// </summary>
        public void SurfaceHillShadeFromGdal(byte[] originalImagePng, SurfaceClient newSurface2d, OnRequestFinishedDelegate callback)
        {
            // GetHillshadeSettings is called once per value, three calls in all, for scale,
            // azimuth and altitude.
            var surfaceBounds = JsonConvert.SerializeObject(newSurface2d.SurfaceCoordinateUtilities.SurfaceBoundaries);
            var request = new HTTPRequest(
                new Uri(_baseUrl +
                        $"api/services/app/Content/ConvertSurfaceHillShade?surfaceBoundary={surfaceBounds}&utmZone={newSurface2d.UtmZone}&isSouthernHemisphere={false}" +
                        $"&scale={newSurface2d.GetHillshadeSettings().Scale}&azimuth={newSurface2d.GetHillshadeSettings().Azimuth}&altitude={newSurface2d.GetHillshadeSettings().Altitude}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.AddBinaryData("surfacePng", originalImagePng, newSurface2d.Name + ".png",
                "multipart/form-data");

            request.Send();
        }

        /// <summary>
        /// The zip entry is "&lt;fileName&gt;.txt", while the uploaded part is named just fileName.
        /// </summary>
        public void SurfaceTiffPngFromGdalZip(byte[] rawXyzFileByte, string fileName, string datum, OnRequestFinishedDelegate callback)
        {
            var zip = DataManagerFactory.GetSurfaceManager().CreateZipFromByteArray(rawXyzFileByte, fileName + ".txt");
            
            // The surface name and datum are placed in the query as given.
            var request = new HTTPRequest(
                new Uri(_baseUrl +
                        $"api/services/app/Content/CreateSurfacePngZip?surfaceName={fileName}&datum={datum}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.AddBinaryData("file", zip, fileName, "multipart/form-data");

            request.Send();
        }

        /// <summary>
        /// The PNG is zipped, but the multipart part is still named "&lt;name&gt;.png".
        /// </summary>
        public void SurfaceHeightMapHillShadeFromGdalZip(byte[] originalImagePng, ISurface newSurface2d, OnRequestFinishedDelegate callback)
        {
            var surfaceBounds = JsonConvert.SerializeObject(newSurface2d.SurfaceCoordinateUtilities.SurfaceBoundaries);
            var zip = DataManagerFactory.GetSurfaceManager().CreateZipFromByteArray(originalImagePng, newSurface2d.Name + ".png");

            // Same query as SurfaceHeightMapHillShadeFromGdal plus surfaceName, sent to the Zip
            // endpoint.
            var request = new HTTPRequest(
                new Uri(_baseUrl +
                        $"api/services/app/Content/ConvertSurfaceMercatorHillShadeZip?surfaceName={newSurface2d.Name}&utmZone={newSurface2d.UtmZone}&isSouthernHemisphere={false}&surfaceBoundary={surfaceBounds}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.AddBinaryData("surfacePng", zip, newSurface2d.Name + ".png",
                "multipart/form-data");

            request.Send();
        }

        public void SurfaceHillShadeFromGdalZip(byte[] originalImagePng, SurfaceClient newSurface2d,
            string datum, OnRequestFinishedDelegate callback)
        {
            var surfaceBounds = JsonConvert.SerializeObject(newSurface2d.SurfaceCoordinateUtilities.SurfaceBoundaries);

            var zip = DataManagerFactory.GetSurfaceManager().CreateZipFromByteArray(
                originalImagePng, newSurface2d.Name + ".png");

            
            // The invariant culture keeps "." as the decimal separator, so for example 0.5 never
            // becomes "0,5" on locales that use a comma.
            var request = new HTTPRequest(
                new Uri(_baseUrl +
                        $"api/services/app/Content/ConvertSurfaceHillShadeZip?surfaceName={newSurface2d.Name}&surfaceBoundary={surfaceBounds}&utmZone={newSurface2d.UtmZone}&isSouthernHemisphere={false}" +
                        $"&scale={newSurface2d.GetHillshadeSettings().Scale.ToString(CultureInfo.InvariantCulture)}&azimuth={newSurface2d.GetHillshadeSettings().Azimuth.ToString(CultureInfo.InvariantCulture)}&altitude={newSurface2d.GetHillshadeSettings().Altitude.ToString(CultureInfo.InvariantCulture)}" +
                        $"&datum={datum}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));

            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.AddBinaryData("surfacePng", zip, newSurface2d.Name + ".png",
                "multipart/form-data");

            request.Send();
        }
        
        public void ConvertSurfacePngContoursZip(byte[] originalImagePng, SurfaceClient newSurface2d, int interval, string datum,
            OnRequestFinishedDelegate callback)
        {
            // The boundaries are serialized to JSON and placed in the query, as in the hillshade
            // calls.
            var surfaceBounds = JsonConvert.SerializeObject(newSurface2d.SurfaceCoordinateUtilities.SurfaceBoundaries);
            var zip = DataManagerFactory.GetSurfaceManager().CreateZipFromByteArray(
                originalImagePng, newSurface2d.Name + ".png");

            // The cast truncates toward zero, so -12.7 becomes -12 and 340.9 becomes 340.
            var minDepth = (int)newSurface2d.SurfaceCoordinateUtilities.MinValueDepth;
            var maxDepth = (int)newSurface2d.SurfaceCoordinateUtilities.MaxValueDepth;
            // Adds the interval, the truncated depth range and the datum to the query. Unlike the
            // hillshade calls, this path starts with "/".
            var request = new HTTPRequest(
                new Uri(_baseUrl +
                        $"/api/services/app/Content/ConvertSurfacePngToContoursZip?surfaceName={newSurface2d.Name}&utmZone={newSurface2d.UtmZone}" +
                        $"&isSouthernHemisphere={false}&surfaceBoundary={surfaceBounds}&interval={interval}&minDepth={minDepth}&maxDepth={maxDepth}&datum={datum}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);
            request.AddBinaryData("surfacePng", zip, newSurface2d.Name + ".png",
                "multipart/form-data");

            request.Send();
        }
        
        /// <summary>
        /// No file is sent. The server works from the stored content id.
        /// </summary>
        public void ConvertSurfaceRawContoursZip(SurfaceClient newSurface2d, int interval, 
            string datum,
            OnRequestFinishedDelegate callback)
        {

            // ContentId, name, UTM zone, interval and datum all go into the query. With no file
            // part, only the two headers are added before sending.
            var request = new HTTPRequest(
                new Uri(_baseUrl +
                        $"/api/services/app/Content/ConvertSurfaceRawToContoursZip?guid={newSurface2d.ContentId}&surfaceName={newSurface2d.Name}&utmZone={newSurface2d.UtmZone}" +
                        $"&isSouthernHemisphere={false}&interval={interval}&datum={datum}"),
                HTTPMethods.Post, NetworkHandler.Register(callback));
            
            request.AddHeader("Abp.TenantId", _tenantIdNumber);
            request.AddHeader("authorization", "Bearer " + _accessToken);

            request.Send();
        }
    }
}
