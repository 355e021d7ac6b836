/*
 * Builds profile-set rows for a map object and tracks permission loading across them.
 * InitProductionLayout clears earlier rows. Then, for each set, it filters the profiles by set id,
 * records their names, creates a PermissionProfileSet and a row, and starts that set's permission
 * load. A pending counter goes up per row and down on load or failure, and OnLoadingPermissions
 * reports the state after the loop and false when the counter reaches zero. Selecting a row
 * highlights only that row; deleting one destroys it and updates the drawer's file count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Theme;
using Dorvorio.Shared.Models.ProductionProfiles;
using UnityEngine;
using Dorvorio.Pres.MapObjects.Tags;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    /// <summary>
    /// Lists profile sets, one row each with its profiles of the map object. In the info panel
    /// only sets holding profiles of the object are listed; when importing or moving a profile
    /// every set is listed and one can be selected.
    /// </summary>
    public class AttachmentProductionLayout : MonoBehaviour
    {
        [SerializeField] private InfoPanelProfileSetItem _profileSetItemPrefab;
        [SerializeField] private RectTransform _container;

        private readonly List<InfoPanelProfileSetItem> _items = new List<InfoPanelProfileSetItem>();
        private AttachmentSectionDrawer _drawer;
        private ProdLayoutType _layoutType;
        /// <summary>
        /// Number of permission loads started but not yet loaded or failed.
        /// </summary>
        private int _permissionsLoading;

        /// <summary>
        /// True while the permissions of the listed sets load, false once all have loaded.
        /// </summary>
        public Action<bool> OnLoadingPermissions;
        public Action<ProfileSet> OnProfileSelectedChanged;

        /// <summary>
        /// The names of the map object's profiles in each listed set, by set id.
        /// </summary>
        public readonly Dictionary<Guid, string[]> ExistingProfileName = new Dictionary<Guid, string[]>();

        /// <summary>
        /// Without a drawer, the file count updates are skipped.
        /// </summary>
        public void InitBase(AttachmentSectionDrawer drawer, ProdLayoutType layoutType)
        {
            _drawer = drawer;
            _layoutType = layoutType;
        }

        public void InitProductionLayout(ProductionProfile[] profiles, ProfileSet[] sets, IMapObjectIdentifier mapObject, ProdLayoutType layoutType)
        {
            _layoutType = layoutType;
            Clear();

            var optionsPopup = UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<Popups.OptionsPopup>();
            // Null sets or profiles are treated as empty arrays.
            foreach (var set in sets ?? new ProfileSet[0])
            {
                var setProfiles = (profiles ?? new ProductionProfile[0]).Where(p => p.ProfileSet == set.ContentId).ToArray();
                // The info panel skips sets that hold none of the object's profiles. Other layouts
                // list every set, so a set with no matching profile still gets a row and an empty
                // name array.
                if (layoutType == ProdLayoutType.InfoPanel && setProfiles.Length == 0) continue;

                ExistingProfileName[set.ContentId] = setProfiles.Select(p => p.Name).ToArray();
                var permissions = new PermissionProfileSet(set);
                // Counted before Refresh, so a completion reported during Refresh still has a
                // matching increment.
                _permissionsLoading++;
                permissions.PermissionLoader.OnPermissionsLoaded += OnSetPermissionsLoaded;
                // Failure is handled like success, so the counter still reaches zero and the
                // loading state ends.
                permissions.PermissionLoader.OnPermissionLoadingFailed += OnSetPermissionsLoaded;

                var item = Instantiate(_profileSetItemPrefab, _container).Init(permissions, setProfiles, optionsPopup, layoutType, mapObject);
                // The callback's arguments are ignored; the captured row identifies the selection.
                item.OnProfileSelected = (_, _) => Select(item);
                item.OnDeleted = () => Remove(item);
                _items.Add(item);
                permissions.PermissionLoader.Refresh();
            }

            // Reports true only if a load is still pending after the loop; with no rows it reports
            // false.
            OnLoadingPermissions?.Invoke(_permissionsLoading > 0);
            if (_drawer != null) _drawer.FileCount = _items.Count;
        }

        private void OnSetPermissionsLoaded()
        {
            // Pre-decrement, so false is raised exactly when the last pending load finishes.
            if (--_permissionsLoading == 0) OnLoadingPermissions?.Invoke(false);
        }

        private void Select(InfoPanelProfileSetItem selected)
        {
            foreach (var item in _items)
            {
                item.SetSelectedVisuals(item == selected);
            }

            OnProfileSelectedChanged?.Invoke(selected.ProfileSet);
        }

        private void Remove(InfoPanelProfileSetItem item)
        {
            _items.Remove(item);
            Destroy(item.gameObject);
            if (_drawer != null) _drawer.FileCount = _items.Count;
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var item in _items)
            {
                item.SetTheme(style);
            }
        }

        private void Clear()
        {
            foreach (var item in _items)
            {
                Destroy(item.gameObject);
            }

            _items.Clear();
            ExistingProfileName.Clear();
            // Starts the pending count again for the rows about to be built.
            _permissionsLoading = 0;
        }
    }
}
