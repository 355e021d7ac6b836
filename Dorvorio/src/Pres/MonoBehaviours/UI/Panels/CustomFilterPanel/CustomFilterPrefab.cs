/*
 * One toggle row in the custom filter panel, binding a bool/bool filter model to a Toggle and
 * showing its description, permission state and an options menu. Initialisation hides the options
 * button until the model's permissions are known, either at once or through the loader's
 * OnGotPermissions event. Once they are, SetOptionItem builds a menu whose entries depend on
 * write, share and admin rights. The Edit and View entries open the AdvancedFilterModal on the
 * filter spec whose ContentId matches the model id. The remove button and the Delete entry go
 * through FilterManager and the data type content.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.Filters;
    using Core.Managers.AppManagers;
    using Core.Managers.ContentManagers;
    using Core.PermissionHandling;
    using Dorvorio.Models.Permissions;
    using MonoBehaviours.UI.Components;
    using MonoBehaviours.UI.Modals.DataSources;
    using MonoBehaviours.UI.Modals.FilterEditor;
    using MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers;
    using MonoBehaviours.UI.Popups;
    using MonoBehaviours.UI.Popups.Permissions;
    using Pres.Content;
    using Pres.Theme;
    using Sirenix.OdinInspector;
    using Startup;
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Utils;
    using ShareLevel = Dorvorio.Core.PermissionHandling.ShareLevel;

    public class CustomFilterPrefab : FilterController<bool, bool>
    {
        static PopupsContainer _popups;
        /// <summary>
        /// Cached across all rows; the conditional re-fetches from the main canvas whenever the
        /// cached reference tests false.
        /// </summary>
        static PopupsContainer Popups =>
            _popups ? _popups : _popups = UiManager.Instance.Canvases.MainCanvas.PopupsContainer;

        [Space]
        [SerializeField] Toggle _filterToggle;

        [SerializeField] TMP_Text _filterDescriptionText;
        [SerializeField] Button _editFilterBtn;
        [SerializeField] Button _removeFilterBtn;
        [SerializeField] Image _bgImage;
        [SerializeField] PermissionVisualizer _permissionVisualizer;
        [SerializeField] Button _optionsButton;
        [SerializeField] EventTrigger _optionsTrigger;

        private static OptionsPopup _optionsPopup;
        /// <summary>
        /// Also shared by all rows, but this one is only re-fetched when the reference is null.
        /// </summary>
        private static OptionsPopup OptionsPopup => _optionsPopup ??
                                           (_optionsPopup = UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<OptionsPopup>());

        string _filterDescription;

        /// <summary>
        /// Set by RemoveFilterFromPanel and GetAdvanceFilterModal to the last available filter spec
        /// matching the model id, or null when none matches.
        /// </summary>
        private FilterSpecs Filter { get; set; }

        protected override Action OnChanged { get; set; }

        protected override void InitController()
        {
            // Any user change of the toggle is reported through OnChanged; the value itself is
            // read back through Value().
            _filterToggle.onValueChanged.AddListener(_ => OnChanged?.Invoke());
            CheckPermission();
            // An empty or null model description is shown as a fixed placeholder text.
            _filterDescription = string.IsNullOrEmpty(Model.Description) ? "No description available" : Model.Description;
            _filterDescriptionText.text = _filterDescription;
            _removeFilterBtn.onClick.AddListener(RemoveFilterFromPanel);
            OptionsPopup.AddTrigger(_optionsTrigger, SetOptionsPopup);
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _filterDescriptionText.StyleText(TextType.Regular);
            _bgImage.color = style.UiDark;
            _bgImage.sprite = style.UiElements.ButtonFill;
            _editFilterBtn.GetComponentInChildren<Image>().color = style.IconColor;
            _removeFilterBtn.GetComponentInChildren<Image>().color = style.IconColor;
            // Passing true includes inactive children, needed because CheckPermission starts the
            // options button inactive.
            _optionsButton.GetComponentInChildren<Image>(true).color = style.IconColor;
        }

        protected override void SetControllerValue(bool value) => _filterToggle.isOn = value;

        void RemoveFilterFromPanel()
        {
            // Uses the last matching spec when several share the model id; with no match Filter is
            // null and that null is passed to DeactivateFilter.
            Filter = FilterManager.Instance.CurrentAvailableFiltersSpec.LastOrDefault(f => f.ContentId == Model.Id);
            FilterManager.Instance.DeactivateFilter(Filter);
        }
        protected override bool Value() => _filterToggle.isOn;

        void EditFilter()
        {
            AdvancedFilterModal modal = GetAdvanceFilterModal();         
            // Nothing happens when no spec matched, though the modal was still fetched.
            if (Filter != null) modal.OpenAndEditFilter(Filter);
        }

        AdvancedFilterModal GetAdvanceFilterModal() {
            // The modal is opened and flagged for custom editing only when a matching spec exists;
            // otherwise it is returned untouched so callers can check Filter themselves.
            Filter = FilterManager.Instance.CurrentAvailableFiltersSpec.LastOrDefault(f => f.ContentId.Equals(Model.Id));
            AdvancedFilterModal advancedModal = UiManager.Instance.Modals.GetModal<AdvancedFilterModal>();
            if (Filter != null)
            {
                if (!advancedModal.IsOpen) UiManager.Instance.Canvases.MainCanvas.ModalsContainer.Open<AdvancedFilterModal>();
                advancedModal.EditCustomModal = true;
                return advancedModal;
            }
            return advancedModal;
        }

        void ViewFilter()
        {
            AdvancedFilterModal modal = GetAdvanceFilterModal();         
            // Same path as EditFilter except the modal is opened read-only.
            if (Filter != null) modal.OpenAndEditFilter(Filter, isViewOnly: true);
        }

        private void CheckPermission()
        {
            _permissionVisualizer.Init(Model, true);
            
            // Stays hidden until SetOptions runs with non-null permissions.
            _optionsButton.gameObject.SetActive(false);
            PermissionLoader permissionLoader = Model.PermissionLoader;
            IContentPermissions permissions = permissionLoader?.Permissions;
            if (permissions != null)
            {
                // Permissions already loaded: build the menu now instead of waiting for the event.
                SetOptions(Model.PermissionLoader.Permissions);
                return;
            }

            Model.PermissionLoader.OnGotPermissions += SetOptions;
        }
        
        private void SetOptions(IContentPermissions permissions)
        {
            if (permissions == null)
            {
                return;
            }

            // Checked because this can run later from OnGotPermissions, possibly after the button
            // has been destroyed.
            if (_optionsButton == null)
            {
                return;
            }

            _optionsButton.gameObject.SetActive(true);
            
            SetOptionItem(permissions);
        }

        private void SetOptionItem(IContentPermissions permission)
        {
            if (_optionsButton == null)
            {
                return;
            }

            if (permission == null)
            {
                return;
            }

            // Only builds the menu while the options button is active, which SetOptions ensures
            // just before calling this.
            if (!_optionsButton.gameObject.activeSelf)
            {
                return;
            }
            
            UserInterfaceIconSet icons = LocalApplicationSettings.UiIcons;
            _optionsButton.image.raycastTarget = true;

            // _optionsCache is static and shared by every row, so it is cleared and refilled here
            // and then copied with ToArray, giving this row its own snapshot.
            _optionsCache.Clear();

            _optionsCache.Add(new MenuRowText(Model.Name ?? "", MenuRowTextType.Header));
            _optionsCache.Add(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine));

            // Order of entries: name header, separator, share sub-menu, then Edit or View, then
            // Delete for admins.
            ShareLevel shareLevel = ShareLevel.View;
            try
            {
                // A missing permission object falls back to share level 0.
                shareLevel = Model.PermissionLoader.Permissions?.ShareLevel ?? 0;
                // Evaluating Popups here for the method group also fills _popups, which
                // SetShareDialog later uses directly.
                _optionsCache.Add(new SubMenu(SharePopup.GetShareOptionName((Model.PermissionLoader.Permissions?.ShareLevel) ?? 0), icons.Share, Popups.GetPopup<SharePopup>, SetShareDialog));
            }
            catch (Exception e)
            {
                // Logs both share levels and whether the popup cache is null, then rethrows so the
                // failure still propagates.
                Debug.LogError("Failed to get share option with: " + shareLevel + "but IContentPermissions share level is: " + permission.ShareLevel + "\nMight be because of popup null reference too. Is popup null :" + $"{_popups == null}");
                Console.WriteLine(e);
                throw;
            }
            // Write access offers Edit; without it, View is offered only at the View share level,
            // so other levels get neither entry.
            if (permission.CanWrite)
            {
                _optionsCache.Add(new LabeledAction("Edit", icons.Edit, EditFilter));
            }
            else if (permission.ShareLevel == ShareLevel.View)
            {
                _optionsCache.Add(new LabeledAction("View", icons.Info, ViewFilter));
            }

            if (permission.IsAdmin)
            {
                // Delete first shows the warning anchored to the options popup and only calls
                // DeleteFilter once that warning accepts.
                _optionsCache.Add(new LabeledAction("Delete", icons.Delete, () => UiManager.Instance.Canvases.MainCanvas.DeleteWarning.SetWarning(OptionsPopup.RectTr, DeleteFilter)));
            }

            _optionsMenuContent = _optionsCache.ToArray();
            // Pushes the new entries into the shared options popup right away.
            SetOptionsPopup();
        }

        private void SetShareDialog(PopupPanel popup)
        {
            //make sure all other popups are hidden
            _popups.GetPopupNullable<DeleteContentPopup>()?.Hide();
            _popups.GetPopupNullable<RenameContentPopup>()?.Hide();
            _popups.GetPopupNullable<ReParentLayerPopup>()?.Hide();
            _popups.GetPopupNullable<DataSourcePartsPopup>()?.Hide();
            if (popup is SharePopup sharePopup)
            {
                // Share level falls back to 0 when permissions are missing.
                sharePopup.InitPermissions(Model.PermissionLoader, Model.Name, Model.Id, (Model.PermissionLoader.Permissions?.ShareLevel) ?? 0);
            }
        }
        private void SetOptionsPopup()
            => OptionsPopup.Init(_optionsMenuContent, Core.Util.Alignment.Right);

        static readonly List<IMenuRow> _optionsCache = new List<IMenuRow>();
        private IMenuRow[] _optionsMenuContent;

        private void DeleteFilter()
        {
            // Without content for the model's data type the delete is silently skipped.
            if (!ContentManager.Instance.TryGetDataTypeContent(Model.DataType, out DataTypeContent content))
            {
                return;
            }

            content.DeleteFilter(Model.Id, isFilterDeleted =>
            {
                // Only a failure is reported, via the log; success needs no action here.
                if (!isFilterDeleted)
                {
                    Debug.LogError("Failed to delete filter");
                    return;
                }
            });
        }
    }
}
