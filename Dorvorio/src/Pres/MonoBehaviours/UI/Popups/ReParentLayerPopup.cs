/*
 * Lets the user move an editable sublayer to another data source picked from a searchable
 * dropdown. InitBase wires the dropdown hover tracking, the loading indicator and the two buttons
 * once. Init then stores the layer, clears the selection and fills the dropdown from the data
 * manager. Only sources whose loaded permissions allow write or admin access are listed. Sources
 * without permissions yet are tracked as pending, and the list is rebuilt each time one reports
 * in. The Move button stays disabled until both a layer and a source are set.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public class ReParentLayerPopup : PopupPanel
    {
        [SerializeField] private UIManagerProgressBarLoop _loadingBar;
        [SerializeField] private SearchableDropdown _dataSourceDropdown;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _moveButton;
        private DataSource[] _allDataSources;
        /// <summary>
        /// Sources whose permissions have not arrived yet, each subscribed once to
        /// OnPermissionLoaded.
        /// </summary>
        private readonly List<IEditableDataSource> _pendingPermissionSources = new List<IEditableDataSource>();
        private DataSource[] _renderedDataSources;
        private IEditableSublayer _layer;
        private IEditableDataSource _selectedDataSource;
        /// <summary>
        /// Set by the dropdown list's hover events and read by CanHidePanelOverride.
        /// </summary>
        private bool _dropdownContentHovered;
        private bool _baseInited;

        private void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;
            PreferredAlignment = Alignment.Right;
            _dataSourceDropdown.SetOptions(new[] { string.Empty });
            _dataSourceDropdown.DropdownContent.EnsureComponent<EventTrigger>().SetHoverEvents(isHovered =>
            {
                _dropdownContentHovered = isHovered;
            });

            var dataManager = AppManagers.Singleton<DataManager>.Instance;
            // Applies the current loading state first, then follows later changes through
            // OnChanged.
            SetIsLoading(dataManager.IsLoadingDataSources);
            dataManager.IsLoadingDataSources.OnChanged += SetIsLoading;

            _cancelButton.onClick.AddListener(Hide);
            _moveButton.onClick.AddListener(ConfirmMove);
        }
        
        public void Init(IEditableSublayer moveLayer, bool reloadDataSources = false)
        {
            InitBase();
            _layer = moveLayer;
            _selectedDataSource = null;
            RefreshCanMove();
            var dataManager = AppManagers.Singleton<DataManager>.Instance;
            SetDataSources(dataManager.DataSources);
            // SetDataSources unsubscribes this handler, so after each Init it reacts to one
            // update.
            dataManager.OnDataSourcesUpdated += SetDataSources;
            if (reloadDataSources)
                dataManager.GetDataSources();
        }
        
        protected override void SetThemeInherited(IUiStyle style)
        {
            _loadingBar.StyleProgressBarSubtile(style);
            _cancelButton.StyleSelectable(style, DropdownStyle.Secondary);
            _moveButton.StyleSelectable(style, DropdownStyle.Regular);
            _dataSourceDropdown.SetTheme(style, DropdownStyle.Regular);
        }
        
        private void OnPermissionLoaded(IContentPermissions permissions)
        {
            // Reruns the filter over the cached list. The permissions argument is not needed
            // because every source is checked again.
            SetDataSources(_allDataSources);
        }

        private void SetDataSources(IEnumerable<DataSource> dataSources)
        {
            // Cached so OnPermissionLoaded can rebuild the list without new data.
            _allDataSources = dataSources.ToArray();
            AppManagers.Singleton<DataManager>.Instance.OnDataSourcesUpdated -= SetDataSources;
            
            _renderedDataSources = _allDataSources.Where(dataSource =>
            {
                // Example: given A with write access, B still loading and C read-only, the
                // dropdown shows only A. When B's permissions arrive, OnPermissionLoaded rebuilds
                // the list and B is added if it can write or is admin.
                if (dataSource.PermissionLoader.Permissions != null)
                {
                    // Once permissions are known, the source leaves the pending list and its
                    // handler is removed, so later rebuilds do not keep it subscribed.
                    _pendingPermissionSources.Remove(dataSource);
                    dataSource.PermissionLoader.OnGotPermissions -= OnPermissionLoaded;
                    return dataSource.PermissionLoader.Permissions.CanWrite || dataSource.PermissionLoader.Permissions.IsAdmin;
                }
                // The pending check keeps a source from being subscribed twice across repeated
                // rebuilds.
                if (!_pendingPermissionSources.Contains(dataSource))
                {
                    _pendingPermissionSources.Add(dataSource);
                    dataSource.PermissionLoader.OnGotPermissions += OnPermissionLoaded;
                }
                // A load still running is not asked again; one that failed is retried here.
                if (!dataSource.PermissionLoader.IsLoading)
                    dataSource.PermissionLoader.Refresh();
                return false;
            }).ToArray();
            _dataSourceDropdown.SetOptions(_renderedDataSources.Select(d => d.Name));
            _dataSourceDropdown.OnValueChanged = index =>
            {
                // Options were built from _renderedDataSources in the same order, so the dropdown
                // index maps straight to it.
                _selectedDataSource = _renderedDataSources[index];
                RefreshCanMove();
            };
        }

        private void ConfirmMove()
        {
            // Passes the layer's current parent along with the chosen target source.
            AppManagers.Singleton<DataManager>.Instance.MoveSubLayerToNewDataSource(_layer, _layer.Parent, _selectedDataSource);
            Hide();
        }

        private void RefreshCanMove()
        {
            var isValidMove = _layer != null && _selectedDataSource != null;
            _moveButton.interactable = isValidMove;
        }
        
        private void SetIsLoading(bool isLoading)
        {
            _dataSourceDropdown.IsInteractable = !isLoading;
            _loadingBar.gameObject.SetActive(isLoading);
        }
        
        /// <summary>
        /// Keeps the popup open while its dropdown list is showing and the pointer is over that
        /// list.
        /// </summary>
        protected override bool CanHidePanelOverride() => !_dataSourceDropdown.DropdownContent.gameObject.activeSelf || !_dropdownContentHovered;
    }
}
