/*
 * Shows one icon and tooltip for how widely an object is shared, driven by the object's permission
 * loader. Init moves the OnGotPermissions subscription to the new loader, draws at once from
 * whatever the loader holds, and starts a load only when asked to or when nothing is loaded or
 * loading. Each time permissions arrive, Refresh picks the widest sharing it finds: public first,
 * then tenant, then more than one entry, and otherwise locked. OnDestroy drops the subscription so
 * the loader stops calling a destroyed object.
 */
using System.Linq;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;
using IPermission = Dorvorio.Core.PermissionHandling.IPermission;
using IPermissionObject = Dorvorio.Core.PermissionHandling.IPermissionObject;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions
{
    /// <summary>
    /// An icon telling who an object is shared with: everyone, the company, other users, or nobody
    /// (locked). It follows the object's permission loader and asks it to load when nothing is
    /// known yet.
    /// </summary>
    public class PermissionVisualizer : MonoBehaviour
    {
        [SerializeField] private Image _icon;

        private PermissionLoader _loader;

        /// <summary>
        /// A null object hides the icon; refresh reloads permissions that are already known.
        /// </summary>
        public void Init(IPermissionObject permissionObject, bool refresh = false)
        {
            // Unsubscribe from the previous loader first; otherwise reusing this icon for another
            // object would leave it redrawn by both loaders.
            if (_loader != null) _loader.OnGotPermissions -= Refresh;
            _loader = permissionObject?.PermissionLoader;
            gameObject.SetActive(_loader != null);
            if (_loader == null) return;

            _loader.OnGotPermissions += Refresh;
            Refresh(_loader.Permissions);
            // Skips the request while one is already running or when permissions are cached,
            // unless refresh forces it.
            if (refresh || (!_loader.HasPermissionsLoaded && !_loader.IsLoading)) _loader.Refresh();
        }

        private void Refresh(IContentPermissions permissions)
        {
            var icons = ApplicationSettings.Theme.UiStyle.UiIcons;
            // Null permissions, meaning nothing has loaded yet, become an empty list and fall
            // through to the locked icon with their own tooltip.
            var list = permissions?.PermissionList.ToArray() ?? new IPermission[0];
            string text;
            if (list.Any(p => p.Type == ContentPermissionType.Public))
            {
                _icon.sprite = icons.Globe;
                text = "Shared with everyone";
            }
            else if (list.Any(p => p.Type == ContentPermissionType.Tenant))
            {
                _icon.sprite = icons.Company;
                text = "Shared with your company";
            }
            else if (list.Length > 1)
            {
                // More than one entry, with no public or tenant entry among them, counts as shared
                // with users. A single entry shows "Only you".
                _icon.sprite = icons.User;
                text = "Shared with other users";
            }
            else
            {
                _icon.sprite = icons.Locked;
                text = permissions == null ? "Permissions not loaded" : "Only you";
            }

            // The tooltip is reset on every refresh, so it always matches the icon just chosen.
            _icon.rectTransform.SetTooltip(TooltipState.PointToRectTransform(text, _icon.rectTransform));
        }

        public void SetTheme(IUiStyle style)
        {
            _icon.color = style.IconColor;
        }

        private void OnDestroy()
        {
            if (_loader != null) _loader.OnGotPermissions -= Refresh;
        }
    }
}
