using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.Input;

namespace Dorvorio.Core.PermissionHandling
{
    /// <summary>
    /// Loads the current user's permissions on one content item on demand and tells listeners.
    /// The service gives no answer for an item without permissions (e.g. one just created), so
    /// with AutoRetryOnEmptyPermissions a load that got no answer is asked again a few times.
    /// </summary>
    public class PermissionLoader
    {
        private const int MaxRetries = 5;
        private const float RetryDelay = 2f;

        private readonly Guid _contentId;
        private readonly string _name;
        private int _retries;

        public IContentPermissions Permissions { get; private set; }
        public bool HasPermissionsLoaded => Permissions != null;
        public bool PermissionLoadingFailed { get; private set; }
        public bool IsLoading { get; private set; }
        public bool AutoRetryOnEmptyPermissions { get; set; }

        public Action OnPermissionsLoaded;
        public Action<IContentPermissions> OnGotPermissions;
        public Action OnPermissionLoadingFailed;

        public PermissionLoader(Guid contentId, string name)
        {
            _contentId = contentId;
            _name = name;
        }

        public void Refresh()
        {
            _retries = 0;
            Load();
        }

        private void Load()
        {
            IsLoading = true;
            PermissionLoadingFailed = false;
            Singleton<PermissionManager>.Instance.GetMyPermissionsForContent(_contentId, _name, OnLoaded);

            if (AutoRetryOnEmptyPermissions)
            {
                InputHandler.Instance.CallTimerId($"permissions_{_contentId}", RetryDelay, RetryIfUnanswered);
            }
        }

        private void RetryIfUnanswered()
        {
            if (!IsLoading || ++_retries > MaxRetries) return;
            Load();
        }

        private void OnLoaded(bool success, IContentPermissions permissions)
        {
            IsLoading = false;
            if (!success)
            {
                PermissionLoadingFailed = true;
                OnPermissionLoadingFailed?.Invoke();
                return;
            }

            Permissions = permissions;
            OnGotPermissions?.Invoke(permissions);
            OnPermissionsLoaded?.Invoke();
        }

        /// <summary>
        /// Calls back at once when the permissions are known, otherwise once they arrive (loading
        /// them if nobody has asked yet).
        /// </summary>
        public void GetPermissions(Action<IContentPermissions> callback)
        {
            if (HasPermissionsLoaded)
            {
                callback?.Invoke(Permissions);
                return;
            }

            void OnGot(IContentPermissions permissions)
            {
                OnGotPermissions -= OnGot;
                callback?.Invoke(permissions);
            }

            OnGotPermissions += OnGot;
            if (!IsLoading) Refresh();
        }
    }
}
