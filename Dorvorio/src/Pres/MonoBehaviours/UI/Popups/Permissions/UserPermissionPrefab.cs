/*
 * Table row for one permission entry: it shows the user, a share-level dropdown, add/remove
 * buttons and a loading bar. Init rebinds the row to a PermissionItemUiModel, moving its watchable
 * subscriptions from any previous model to the new one, and does the same for the permission's
 * IsLoading flag. Button and dropdown listeners are added once and call through replaceable
 * delegate fields, so a reused row acts only on the model it currently shows.
 */
using System;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.UsersPanel;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions
{
    public class UserPermissionPrefab : TableViewRow<PermissionItemUiModel>
    {
        [SerializeField] UserItemPrefab _userUi;
        [Space] [SerializeField] FadeableElement _fader;
        [SerializeField] TMP_Dropdown _shareDropdown;
        [SerializeField] Button _removeButton;
        [SerializeField] Button _addButton;
        [SerializeField] UIManagerProgressBarLoop _loadingBar;

        /// <summary>
        /// The dropdown option index is cast straight to ShareLevel, so this order must match the
        /// enum's numeric values.
        /// </summary>
        readonly string[] _permissionLevels = {"View", "Edit", "Admin"};

        PermissionItemUiModel _dataModel;
        IPermission _subscribedPermission;

        /// <summary>
        /// Delegate fields read by the once-added listeners; Clear nulls them, so input does
        /// nothing until a model is bound.
        /// </summary>
        Action _onDataUpdated;
        Action<ShareLevel> _onShareLevelChanged;
        Action _onAdd;
        Action _onRemove;
        
        bool _baseInitialized = false;
        AddedState _addedState;

        bool _isInteractable = true;

        void BaseInit()
        {
            if (_baseInitialized) return;
            _baseInitialized = true;


            _shareDropdown.SetOptions(_permissionLevels);

            _shareDropdown.onValueChanged.AddListener(index => _onShareLevelChanged?.Invoke((ShareLevel) index));
            _addButton.onClick.AddListener(() => _onAdd?.Invoke());
            _removeButton.onClick.AddListener(() => _onRemove?.Invoke());

            // Rows pending removal are dimmed to 0.5 alpha rather than hidden.
            _fader.HiddenAlpha = 0.5f;
            _fader.RaycastSettings = FadeableElement.RaycastSetting.AlwaysOn;

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public override void Init(PermissionItemUiModel data)
        {
            BaseInit();
            Clear();
            SetIsInteractable(data.AllowInteraction);
            SubscribeModel(data);
            SubscribePermission(data.Permission);
            // The dropdown's active state is set before SetDisplayShareLevel, which writes the
            // value only while the dropdown is active.
            _shareDropdown.gameObject.SetActive(data.ShowShareDropdown);
            _userUi.Init(data.PermissionTemplate.Image, data.PermissionTemplate.Name, data.PermissionTemplate.SecondaryInfo);
            _fader.ShowImmediate();
            SetDisplayShareLevel(data.ShareLevel);
        }


        void SubscribeModel(PermissionItemUiModel dataModel)
        {
            // Detaches from the previous model first, so a reused row no longer reacts to the old
            // model's changes.
            if (_dataModel != null)
            {
                _dataModel.AddedState.OnChanged -= SetIsAddedState;
                _dataModel.ShowShareDropdown.OnChanged -= _shareDropdown.gameObject.SetActive;
                _dataModel.ShareLevel.OnChanged -= SetDisplayShareLevel;
                Clear();
            }

            if (dataModel != null)
            {
                dataModel.AddedState.OnChanged += SetIsAddedState;
                dataModel.ShowShareDropdown.OnChanged += _shareDropdown.gameObject.SetActive;
                dataModel.ShareLevel.OnChanged += SetDisplayShareLevel;
                
                _onAdd = () => dataModel.OnAdd?.Invoke();
                _onRemove = () => dataModel.OnRemove?.Invoke();
                // Dropdown changes are written into the model's ShareLevel watchable, whose change
                // handler in turn updates the dropdown display.
                _onShareLevelChanged = dataModel.ShareLevel.Set;
                _onDataUpdated = () => dataModel.OnDataUpdated?.Invoke();
                SetIsAddedState(dataModel.AddedState);
            }
            
            _dataModel = dataModel;
            SubscribePermission(dataModel?.Permission);
        }

        void SubscribePermission(IPermission permission)
        {
            // IPermission is cast to Permission to reach its IsLoading watchable. The old
            // subscription is dropped before the new one is added, then the bar is synced to the
            // current value.
            if (_subscribedPermission != null)
            {
                (_subscribedPermission as Permission).IsLoading.OnChanged -= SetIsLoading;
            }
            if (permission != null)
            {
                (permission as Permission).IsLoading.OnChanged += SetIsLoading;
                SetIsLoading((permission as Permission).IsLoading);
            }
            _subscribedPermission = permission;
        }


        public override void SetTheme(IUiStyle style)
        {
            _shareDropdown.StyleDropdown(style);
            _addButton.StyleSelectable(style);
            _removeButton.StyleSelectable(style, DropdownStyle.Secondary);
            _loadingBar.StyleProgressBarSubtile(style);
        }

        void SetDisplayShareLevel(ShareLevel level)
        {
            if (_shareDropdown.gameObject.activeSelf)
            {
                _shareDropdown.value = (int) level;
            }
        }

        void SetIsLoading(bool isLoading)
        {
            _loadingBar.gameObject.SetActive(isLoading);
        }

        /// <summary>
        /// Add shows unless the state is Added, and remove shows otherwise; RefreshActiveInput then
        /// hides both when the row is not interactable.
        /// </summary>
        void SetIsAddedState(AddedState state)
        {
            _addedState = state;
            _fader.SetVisible(state != AddedState.PendingRemoved);
            _addButton.gameObject.SetActive(state != AddedState.Added);
            _removeButton.gameObject.SetActive(!_addButton.gameObject.activeSelf);
            RefreshActiveInput();
        }

        void SetIsInteractable(bool interactable)
        {
            _isInteractable = interactable;
            _shareDropdown.interactable = interactable;
            // Sets the whole anchored position: interactable gives (-26, 0) and otherwise (0, 0),
            // so any y offset is reset too.
            _shareDropdown.RectTr().anchoredPosition = Vector2.left * (interactable ? 26 : 0);
            RefreshActiveInput();
        }

        /// <summary>
        /// For example, interactable and Added shows only remove, interactable and PendingRemoved
        /// shows only add, and non-interactable hides both.
        /// </summary>
        void RefreshActiveInput()
        {
            _addButton.gameObject.SetActive(_isInteractable && _addedState != AddedState.Added);
            _removeButton.gameObject.SetActive(_isInteractable && !_addButton.gameObject.activeSelf);
        }

        void Clear()
        {
            _onDataUpdated = null;
            _onShareLevelChanged = null;
            _onAdd = null;
            _onRemove = null;
        }
    }
}
