using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.IO.API;
using Dorvorio.Models.API.Auth;
using Dorvorio.Models.API.Users;
using Dorvorio.Models.ApplicationSettings;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// The signed-in session: the web client on the current build type's server, sign-in with
    /// email and password, and what the session knows of the user, the tenant and its users.
    /// </summary>
    public class SessionManager : AbstractManager
    {
        #region Singleton
        private static SessionManager _instance;

        public static SessionManager Instance => GetInstance(ref _instance);
        #endregion

        public IDorvorioApiClient WebClient { get; private set; }

        /// <summary>
        /// The tenant's external sign-in, asked for its providers once SignIn knows the tenant.
        /// </summary>
        public AzureADAuthManager AzureAD { get; private set; }

        /// <summary>
        /// Null until the signed-in user's profile has arrived.
        /// </summary>
        public DorvorioUserInfo CurrentUserInfo { get; private set; }
        public int CurrentUserTenantId { get; private set; }
        public string CurrentUserTenantName { get; private set; }
        public string CurrentUserTenantCode { get; private set; }

        /// <summary>
        /// The tenant's logo; null while it loads or when the tenant has none.
        /// </summary>
        public Sprite CompanyLogo { get; private set; }

        /// <summary>
        /// The tenant's users as the last GetUsers found them.
        /// </summary>
        public IReadOnlyList<DorvorioUserInfo> Users => _users;
        private readonly List<DorvorioUserInfo> _users = new List<DorvorioUserInfo>();

        /// <summary>
        /// Fires when the server has accepted the sign-in, before the user's profile is asked for,
        /// so listeners can wait for WebClient.OnGotUserInfo.
        /// </summary>
        public event Action OnSignInFinished;

        /// <summary>
        /// Fires with the message to show when the tenant look-up or the login is refused.
        /// </summary>
        public event Action<string> OnSignInFailed;

        private Action<DorvorioUserInfo> _onGotUserInfo;

        protected override void Init()
        {
            WebClient = new DorvorioApiClient(GetBaseUrl(SceneInitBase.CurrentBuildType));
            // Subscribed before anyone else can reach the client, so the session's user info is
            // set before other OnGotUserInfo listeners run.
            WebClient.OnLoginSuccess += OnLoginSuccess;
            WebClient.OnLoginError += message => OnSignInFailed?.Invoke(message);
            WebClient.OnGotUserInfo += SetCurrentUserInfo;
            WebClient.OnUserImageDownloaded += bytes => CurrentUserInfo?.SetProfileImage(bytes);
            AzureAD = new AzureADAuthManager();
        }

        private static string GetBaseUrl(SceneInitBase.BuildType buildType)
        {
            switch (buildType)
            {
                case SceneInitBase.BuildType.Development:
                    return DorvorioConstants.DevBaseUrl;
                case SceneInitBase.BuildType.Beta:
                    return DorvorioConstants.BetaBaseUrl;
                default:
                    return DorvorioConstants.ProdBaseUrl;
            }
        }

        /// <summary>
        /// Looks up the user's tenant by email, then logs in to it. The outcome comes through
        /// OnSignInFinished or OnSignInFailed.
        /// </summary>
        public void SignIn(string email, string password)
        {
            WebClient.GetUserTenantId(email, (request, response) =>
            {
                if (!response.IsNonNullAndSuccess())
                {
                    OnSignInFailed?.Invoke($"No account was found for {email}.");
                    return;
                }

                var tenant = JObject.Parse(response.DataAsText)["result"];
                CurrentUserTenantId = (int)tenant["tenantId"];
                CurrentUserTenantName = (string)tenant["tenancyName"];
                AzureAD.GetAuthProviders();
                WebClient.Login(email, password, CurrentUserTenantName, CurrentUserTenantId.ToString());
            });
        }

        private void OnLoginSuccess()
        {
            OnSignInFinished?.Invoke();

            WebClient.GetUserInfo();
            WebClient.GetTenantInfo(CurrentUserTenantId, (tenantCode, tenantName) => CurrentUserTenantCode = tenantCode);
            GetCompanyLogo();
        }

        private void SetCurrentUserInfo(CurrentUserInfo info)
        {
            CurrentUserInfo = new DorvorioUserInfo(info);
            CurrentUserInfo.SetCompanyName(CurrentUserTenantName);
            // Asked for only now, so the picture always has a user to go to.
            WebClient.GetUserProfileImage();

            var waiting = _onGotUserInfo;
            _onGotUserInfo = null;
            waiting?.Invoke(CurrentUserInfo);
        }

        /// <summary>
        /// Calls back with the signed-in user at once, or as soon as the profile has arrived.
        /// </summary>
        public void GetUserInfo(Action<DorvorioUserInfo> callback)
        {
            if (CurrentUserInfo != null)
                callback(CurrentUserInfo);
            else
                _onGotUserInfo += callback;
        }

        /// <summary>
        /// Refreshes Users with the tenant's users.
        /// </summary>
        public void GetUsers() => GetUsers(null);

        public void GetUsers(Action onDone)
        {
            WebClient.GetUsers((request, response) =>
            {
                if (!response.IsNonNullAndSuccess())
                {
                    Debug.LogWarning($"Getting the users failed. {response.FormatMessage()}");
                    return;
                }

                var users = JObject.Parse(response.DataAsText)["result"]?["items"]?.ToObject<User[]>() ?? new User[0];
                _users.Clear();
                _users.AddRange(users.Select(u => new DorvorioUserInfo(u)));
                onDone?.Invoke();
            });
        }

        private void GetCompanyLogo()
        {
            var url = WebClient.GetTenantLogoUrl(CurrentUserTenantId, DorvorioApiClient.LogoTheme.Dark);
            WebClient.GetContentFromUrl(url, (request, response) =>
            {
                if (response.IsNonNullAndSuccess())
                    CompanyLogo = response.DataAsTexture2D.GetSprite();
            });
        }
    }
}
