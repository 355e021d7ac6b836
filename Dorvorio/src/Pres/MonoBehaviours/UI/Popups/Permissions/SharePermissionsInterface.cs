/*
 * Edits who an object is shared with and writes the changes when Apply is pressed. SetPermissions
 * stores the target, draws rows at once with no permissions, and redraws from the object's
 * permissions when they arrive; Update redraws whenever the tenant's user count changes. Each row
 * is backed by a PermissionItemUiModel built from one user and that user's permission, and the
 * company toggle mirrors whether a tenant permission exists. Apply sends one create or delete
 * request per change and counts the replies down. After the last reply it copies permissions to
 * each child object, refreshes the loader and redraws through SetPermissions. Init must run once
 * first to hook up the Apply button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IPermission = Dorvorio.Core.PermissionHandling.IPermission;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions
{
    /// <summary>
    /// Who an object is shared with: the company (one toggle) and each user of the tenant with a
    /// share level. Changes are kept until Apply, which writes them for the object and copies them
    /// to its child objects. Only admins can change anything.
    /// </summary>
    public class SharePermissionsInterface : MonoBehaviour
    {
        [SerializeField] private TMP_Text _title;
        [SerializeField] private Toggle _shareWithCompanyToggle;
        [SerializeField] private TMP_Text _shareWithCompanyLabel;
        [SerializeField] private RectTransform _rowsContent;
        [SerializeField] private UserPermissionPrefab _userRowPrefab;
        [SerializeField] private Button _applyButton;

        /// <summary>
        /// Called with the object name each time SetPermissions targets an object.
        /// </summary>
        public Action<string> OnObjectUpdated;

        private readonly List<PermissionItemUiModel> _models = new List<PermissionItemUiModel>();
        private readonly List<UserPermissionPrefab> _rows = new List<UserPermissionPrefab>();
        private PermissionLoader _loader;
        private string _objectName;
        private Guid _contentId;
        /// <summary>
        /// Never null, because SetPermissions replaces a null argument with an empty array, so
        /// Apply can loop over it directly.
        /// </summary>
        private Guid[] _childObjects = new Guid[0];
        private bool _canEdit;
        private IPermission _tenantPermission;
        /// <summary>
        /// -1 marks that no rows have been drawn. BuildRows stores the user count it drew, and
        /// Update compares against it to notice a changed user list.
        /// </summary>
        private int _renderedUserCount = -1;

        public void Init()
        {
            _shareWithCompanyLabel.text = "Share with your company";
            _applyButton.onClick.AddListener(Apply);
        }

        public void SetPermissions(PermissionLoader permissionLoader, string objectName, Guid contentId,
            Guid[] childObjects, bool canEdit)
        {
            _loader = permissionLoader;
            _objectName = objectName;
            _contentId = contentId;
            _childObjects = childObjects ?? new Guid[0];
            _canEdit = canEdit;
            _title.text = objectName;
            _shareWithCompanyToggle.interactable = canEdit;
            _applyButton.gameObject.SetActive(canEdit);
            OnObjectUpdated?.Invoke(objectName);

            // Draws empty rows first, so every user shows as unshared until the request returns.
            BuildRows(new IPermission[0]);
            Singleton<PermissionManager>.Instance.GetAllPermissionsForContent(contentId, objectName, (success, permissions) =>
            {
                // Drops a stale reply: if SetPermissions has moved on to another object in the
                // meantime, contentId no longer matches _contentId. A failed request leaves the
                // empty rows in place.
                if (success && contentId == _contentId) BuildRows(permissions.PermissionList.ToArray());
            });
        }

        /// <summary>
        /// The user list arrives after the popup opens, so the rows follow it.
        /// </summary>
        private void Update()
        {
            // A null loader means nothing is targeted, either before SetPermissions or after
            // Clear.
            if (_loader == null || SessionManager.Instance.Users.Count == _renderedUserCount) return;
            // Rebuilds from the permissions already held, the stored user permissions plus the
            // tenant one, so existing shares survive a late user list; choices not yet applied are
            // reset.
            BuildRows(_models.Select(m => m.Permission).Where(p => p != null).Append(_tenantPermission)
                .Where(p => p != null).ToArray());
        }

        private void BuildRows(IPermission[] permissions)
        {
            ClearRows();
            // Only the first tenant permission is used, both for the toggle and for the delete in
            // Apply.
            _tenantPermission = permissions.FirstOrDefault(p => p.Type == ContentPermissionType.Tenant);
            // Set without firing onValueChanged, so drawing the state isn't taken as a user edit.
            _shareWithCompanyToggle.SetIsOnWithoutNotify(_tenantPermission != null);

            var users = SessionManager.Instance.Users;
            _renderedUserCount = users.Count;
            var currentUserId = SessionManager.Instance.CurrentUserInfo?.UserId;
            foreach (var user in users)
            {
                // Matches user permissions by owner id. A user with none gets a null permission,
                // so the model starts Idle at View.
                var permission = permissions.FirstOrDefault(p => p.Type == ContentPermissionType.User && p.OwnerId == user.UserId);
                var model = new PermissionItemUiModel(new UserPermissionInfo(user), permission,
                    _canEdit && user.UserId != currentUserId);
                _models.Add(model);
                var row = Instantiate(_userRowPrefab, _rowsContent);
                row.Init(model);
                _rows.Add(row);
            }
        }

        private void Apply()
        {
            var client = SessionManager.Instance.WebClient;
            var tenantId = SessionManager.Instance.CurrentUserTenantId;
            // Starts at 1 to cover the final Done() call below, so the follow-up can't run before
            // every request has been sent. For example, two changes make it 3, and the third
            // decrement to 0 runs it.
            var pending = 1;
            void Done()
            {
                // Only the last completion continues; earlier ones only count down. Responses are
                // not inspected, so failed requests count as done too.
                if (--pending > 0) return;
                foreach (var child in _childObjects)
                {
                    // Children receive the object's permissions only after every write for the
                    // object has called back.
                    Singleton<PermissionManager>.Instance.TransferPermissions(_contentId, child);
                }

                _loader?.Refresh();
                // Redraws with the same target, which fetches the permissions that were just
                // written.
                SetPermissions(_loader, _objectName, _contentId, _childObjects, _canEdit);
            }

            // Company sharing sends a create when it is switched on and absent, a delete when it
            // is switched off and present, and otherwise no request.
            if (_shareWithCompanyToggle.isOn && _tenantPermission == null)
            {
                pending++;
                client.TenantContentPermissions_Create(false, false, tenantId, _contentId, (req, res) => Done());
            }
            else if (!_shareWithCompanyToggle.isOn && _tenantPermission != null)
            {
                pending++;
                client.TenantContentPermissions_Delete(_tenantPermission.PermissionId, (req, res) => Done());
            }

            foreach (var model in _models.Where(m => m.HasChanges))
            {
                pending++;
                (model.Permission as Permission)?.IsLoading.Set(true);
                // Added rows go through create, both new shares and level changes of existing
                // ones. PendingRemoved rows go through delete with the stored id.
                if (model.AddedState.Value == AddedState.Added)
                {
                    client.UserContentPermissions_Create(model.CanWrite, model.IsAdmin, model.PermissionTemplate.OwnerId,
                        _contentId, (req, res) => Done());
                }
                else
                {
                    // Only PendingRemoved rows reach this branch, and HasChanges guarantees they
                    // have a stored Permission.
                    client.UserContentPermissions_Delete(model.Permission.PermissionId, (req, res) => Done());
                }
            }

            // Matches the initial 1 in pending; with no changes, this call alone runs the
            // follow-up at once.
            Done();
        }

        private void ClearRows()
        {
            foreach (var row in _rows)
            {
                // Rows are destroyed rather than pooled, and their models are cleared with them.
                Destroy(row.gameObject);
            }

            _rows.Clear();
            _models.Clear();
        }

        public void Clear()
        {
            ClearRows();
            _loader = null;
            // With _loader null, Update does nothing until SetPermissions targets an object again.
            _renderedUserCount = -1;
        }

        public void SetTheme(IUiStyle style)
        {
            _title.StyleText(TextType.Header3);
            _shareWithCompanyLabel.StyleText();
            _applyButton.StyleSelectable(style, DropdownStyle.Regular);
            // Only rows already built are styled here.
            foreach (var row in _rows)
            {
                row.SetTheme(style);
            }
        }
    }
}
