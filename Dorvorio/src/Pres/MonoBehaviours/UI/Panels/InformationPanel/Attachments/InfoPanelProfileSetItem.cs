/*
 * Shows one profile set as a list row, with its production profiles as pooled child rows below it.
 * Init resets the row, stores the set, its profiles and its permission wrapper, and wires the
 * expand toggle, the click handler and the options menu. Expanding or collapsing calls SyncList,
 * which builds or returns child rows so that _files, keyed by profile ContentId, matches the
 * wanted profiles. The options menu (share, rename, delete) is enabled only after the set's
 * permissions load, and deleting goes through the portfolio manager before OnDeleted is raised.
 * Search, sorting, theming and hover or selection visuals all work on the rows held in _files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Portfolio;
using Dorvorio.Core.Util;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.ProductionProfiles;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;
using ShareLevel = Dorvorio.Core.PermissionHandling.ShareLevel;
using Toggle = UnityEngine.UI.Toggle;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    public class InfoPanelProfileSetItem : MonoBehaviour, IListItemSelectable, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Raised with the set's ContentId and true, and only when the loaded permissions allow
        /// writing (see OnProfileSetSelected).
        /// </summary>
        public Action<Guid, bool> OnProfileSelected;
        public bool IsSelected;
        public Action<string> OnRenamed;

        [SerializeField] private CanvasGroup _canvasGroup;

        [FormerlySerializedAs("_productionProfileLabel")] [Header("ProductionInfo")] [SerializeField]
        private TMP_Text _profileSetLabel;

        [FormerlySerializedAs("profileSetUiPrefab")] [Header("Prefab")]
        public InfoPanelProductionProfileItem _productionProfileUiPrefab;

        [FormerlySerializedAs("_profileSetContainer")] [SerializeField]
        private RectTransform _profileContainer;

        [SerializeField] private Button _profileSetButton;

        [Header("Profile set toggle ")] [SerializeField]
        private Toggle _profileSetToggle;

        [SerializeField] private RectTransform _profileSetToggleIcon;

        [SerializeField] private Image _hoverBackground;
        [SerializeField] private Image _selectedIndicator;

        [Header("Option menu")] [SerializeField]
        private FadeableElement _menuFader;

        [SerializeField] private Button _menuButton;
        [SerializeField] private ClickHandler _menuTrigger;

        [Header("Sprites")] [SerializeField] private Sprite _shareSprite;
        [SerializeField] private Sprite _deleteSprite;
        [SerializeField] private Sprite _renameSprite;

        [SerializeField] private PermissionVisualizer _permissionVisualizer;

        /// <summary>
        /// Created lazily through FileItemPool, so the prefab and container fields are read only
        /// when a first child row is needed.
        /// </summary>
        private Pool<InfoPanelProductionProfileItem> _fileItemPool;

        private ProductionProfile[] _productionProfile;

        public ProfileSet ProfileSet;
        public string ProfileSetName;

        private OptionsPopup _menuPopup;
        private IMapObjectIdentifier _mapObject;


        private PermissionProfileSet _permissionProfileSet;
        private bool _isHovered;
        private bool _baseInited;

        public Action OnDeleted { get; set; }

        /// <summary>
        /// New rows are instantiated under _profileContainer, activated when taken from the pool
        /// and deactivated when returned.
        /// </summary>
        private Pool<InfoPanelProductionProfileItem> FileItemPool =>
            _fileItemPool ??= new Pool<InfoPanelProductionProfileItem>(
                () => Instantiate(_productionProfileUiPrefab, _profileContainer),
                t => t.gameObject.SetActive(true),
                t => t.gameObject.SetActive(false)
            );


        private PopupsContainer Popups => AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer;


        private ProdLayoutType LayoutType { get; set; }

        private static readonly List<IMenuRow> _optionsCache = new List<IMenuRow>();


        /// <summary>
        /// Starts with Clear so a reused row drops its old click listener, child rows and selection
        /// state before new data is bound. Returns this so the caller can chain it after
        /// instantiation or pooling.
        /// </summary>
        public InfoPanelProfileSetItem Init(PermissionProfileSet profileSet,
            ProductionProfile[] productionProfiles, OptionsPopup optionsPopup,
            ProdLayoutType layoutType, IMapObjectIdentifier mapObjectIdentifier)
        {
            Clear();
            LayoutType = layoutType;
            _canvasGroup.interactable = true;
            _productionProfile = productionProfiles;
            ProfileSet = profileSet.ProfileSet;
            _permissionProfileSet = profileSet;
            _profileSetLabel.text = ProfileSet.Name;
            ProfileSetName = ProfileSet.Name;
            _mapObject = mapObjectIdentifier;
            _permissionVisualizer.Init(_permissionProfileSet);


            // The expand toggle is wired only for sets that have profiles. Such sets open expanded
            // in the InfoPanel layout and collapsed in the others.
            if (productionProfiles.Length != 0)
            {
                ToggleExpanded(LayoutType == ProdLayoutType.InfoPanel);
                _profileSetToggle.onValueChanged.AddListener(ToggleExpanded);
            }

            _menuPopup = optionsPopup;
            // The menu trigger stays hidden until the permission loader reports, because the menu
            // content depends on the share level. The handler then shows the trigger (except in
            // the MoveProfileSet layout) and registers OpenMenu on the shared popup.
            _menuTrigger.gameObject.SetActive(false);
            _permissionProfileSet.PermissionLoader.OnPermissionsLoaded += () =>
            {
                _menuTrigger.gameObject.SetActive(!(layoutType == ProdLayoutType.MoveProfileSet));
                _menuPopup.AddTrigger(_menuTrigger, OpenMenu);
            };
            _menuButton.gameObject.SetActive(!(layoutType == ProdLayoutType.MoveProfileSet));

            // A set with no profiles has nothing to expand, so its toggle is hidden.
            _profileSetToggle.gameObject.SetActive(productionProfiles.Length != 0);
            _profileSetButton.onClick.AddListener(OnProfileSetSelected);
            SetTheme(ApplicationSettings.Theme.UiStyle);

            return this;
        }

        /// <summary>
        /// Rebuilds the child container first and then the great-grandparent RectTransform, so the
        /// outer list resizes right away after rows are added, removed or hidden. The outer rebuild
        /// is skipped when that ancestor does not exist.
        /// </summary>
        private void ForceUpdateLayout()
        {
            var thisTr = transform.RectTr();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_profileContainer);
            if (thisTr.parent.parent.parent != null)
                LayoutRebuilder.ForceRebuildLayoutImmediate(thisTr.parent.parent.parent as RectTransform);
        }

        public RectTransform RectTr { get; }

        public Action OnClicked { get; set; }


        /// <summary>
        /// Collapsing passes an empty array, so SyncList returns every child row.
        /// _productionProfile itself is kept, which lets the next expand rebuild the same rows.
        /// </summary>
        private void ToggleExpanded(bool isExpanded)
        {
            ComponentStyling.RotateArrowIcon(_profileSetToggleIcon, isExpanded);
            SyncList(isExpanded ? _productionProfile : new ProductionProfile[0]);
        }

        /// <summary>
        /// Compares the wanted ContentIds with the keys of _files. The first callback builds and
        /// registers a row for an id that has no row yet, and RemoveFile drops a row whose id is no
        /// longer wanted.
        /// </summary>
        private void SyncList(ProductionProfile[] productionProfiles)
        {
            productionProfiles.Select(x => x.ContentId).SyncCollection(_files.Keys, fileId =>
                {
                    // The id came from this same array, so the lookup finds its profile.
                    var fileInfo = productionProfiles.First(f => f.ContentId == fileId);
                    var fileUi = FileItemPool.Get().Init(fileInfo, ProfileSet, LayoutType);
                    fileUi.transform.SetParent(_profileContainer);
                    fileUi.transform.localScale = Vector3.one;
                    // A child row that deletes itself reports back here, so this set can update
                    // its own list and possibly remove itself.
                    fileUi.OnDeleted = () => DeleteSingleFileItem(fileUi);
                    _files.Add(fileInfo.ContentId, fileUi);
                },
                RemoveFile);

            ForceUpdateLayout();
        }

        private void OnProfileSetSelected()
        {
            // A missing loader, missing permissions or CanWrite false all leave the click without
            // effect.
            if (_permissionProfileSet.PermissionLoader?.Permissions is { CanWrite: true })
            {
                OnProfileSelected?.Invoke(ProfileSet.ContentId, true);
            }
        }

        public void ToggleVisibility(bool isVisible) => _profileSetToggle.gameObject.SetActive(isVisible);


        /// <summary>
        /// The menu is built only once permissions have loaded. Otherwise the click does nothing.
        /// MenuOptions is a lazy iterator, so its rows are produced when the popup enumerates them.
        /// </summary>
        private void OpenMenu()
        {
            var header = _permissionProfileSet.ProfileSet.Name;
            var description = "";
            if (_permissionProfileSet.PermissionLoader.HasPermissionsLoaded)
            {
                _menuPopup.Init(MenuOptions(), Alignment.Right);
            }

            return;
            IEnumerable<IMenuRow> MenuOptions()
            {
                // Holds the share level, falling back to 0 when permissions are null. It picks the
                // share option's label and decides whether the admin-only rename and delete rows
                // appear.
                var readOnly = _permissionProfileSet.PermissionLoader.Permissions?.ShareLevel ?? 0;

                yield return new MenuRowText(header, MenuRowTextType.Header);
                if (!description.IsNullOrWhitespace() && description != header)
                    yield return new MenuRowText(description, MenuRowTextType.Note);

                yield return new MenuRowSpacing(MenuRowSpacingType.SeparatorLine);
                // Each menu action hides the other content popups before opening its own, so only
                // one of them is shown at a time.
                yield return new SubMenu(SharePopup.GetShareOptionName(readOnly), _shareSprite,
                    Popups.GetPopup<SharePopup>, popup =>
                    {
                        Popups.GetPopupNullable<DeleteContentPopup>()?.Hide();
                        Popups.GetPopupNullable<RenameContentPopup>()?.Hide();
                        Popups.GetPopupNullable<ReParentLayerPopup>()?.Hide();
                        Popups.GetPopupNullable<Modals.DataSources.DataSourcePartsPopup>()?.Hide();
                        // Unsubscribing before subscribing keeps repeated opens of the share popup
                        // from stacking the handler. Child rows then refresh their permission
                        // visuals whenever the loader reports new permissions.
                        _permissionProfileSet.PermissionLoader.OnPermissionsLoaded -= RefreshProductionProfilePermission;

                        (popup as SharePopup).InitPermissions(_permissionProfileSet.PermissionLoader, ProfileSetName,
                            ProfileSet.ContentId,
                            _productionProfile.Select(x => x.ContentId).ToArray(),
                            _permissionProfileSet.PermissionLoader.Permissions?.ShareLevel ?? 0);
                        _permissionProfileSet.PermissionLoader.OnPermissionsLoaded += RefreshProductionProfilePermission;
                    });
                if (readOnly == ShareLevel.Admin)
                {
                    yield return new SubMenu("Rename", _renameSprite, Popups.GetPopup<RenameContentPopup>,
                        popup =>
                        {
                            Popups.GetPopupNullable<SharePopup>()?.Hide();
                            Popups.GetPopupNullable<DeleteContentPopup>()?.Hide();
                            Popups.GetPopupNullable<ReParentLayerPopup>()?.Hide();
                            Popups.GetPopupNullable<Modals.DataSources.DataSourcePartsPopup>()?.Hide();
                            (popup as RenameContentPopup).InitProfileSet(_permissionProfileSet.ProfileSet,
                                newName =>
                                {
                                    // After a rename, the label and ProfileSetName are updated in
                                    // place, and the permission wrapper is rebuilt from the stored
                                    // ProfileSet.
                                    _profileSetLabel.text = newName;
                                    ProfileSetName = newName;
                                    _permissionProfileSet = new PermissionProfileSet(ProfileSet);
                                });
                        });
                    yield return new LabeledAction("Delete", _deleteSprite, () => OnDeleteSelected());
                }
                else
                    yield return new MenuRowText("Only admin can delete", MenuRowTextType.Note);

                yield break;

                void OnDeleteSelected()
                {
                    Popups.GetPopupNullable<SharePopup>()?.Hide();
                    Popups.GetPopupNullable<RenameContentPopup>()?.Hide();
                    Popups.GetPopupNullable<ReParentLayerPopup>()?.Hide();
                    Popups.GetPopupNullable<Modals.DataSources.DataSourcePartsPopup>()?.Hide();

                    // The portfolio manager's entry is matched by ContentId rather than by object
                    // reference.
                    var profileSet = DataManagerFactory.GetPortfolioManager().ProfilesSets
                        .Keys
                        .FirstOrDefault(set => set.ContentId == ProfileSet.ContentId);

                    var warning = "";

                    if (profileSet != null)
                    {
                        var productionProfiles = DataManagerFactory.GetPortfolioManager().ProfilesSets[profileSet];
                        if (productionProfiles.HasContent())
                        {
                            // Keeps the profiles that reference content other than the current map
                            // object. Deleting the set would remove those as well, so they go into
                            // the warning.
                            var productionProfilesToDelete = productionProfiles
                                .Where(item => item.ReferenceContentId != _mapObject.ContentId).ToArray();

                            if (productionProfilesToDelete is { Length: > 0 })
                            {
                                // Each referenced content name is listed once. For example,
                                // profiles referencing A, A and B add the lines "- A" and "- B".
                                var distinctProductionProfiles = productionProfilesToDelete?.DistinctBy(item =>
                                    item.ReferenceContentName);

                                warning =
                                    $"Warning! By deleting {ProfileSet.Name}, you will also delete profiles attached to: \n";
                                foreach (var item in distinctProductionProfiles)
                                {
                                    warning = $"{warning}- {item.ReferenceContentName}\n";
                                }
                            }
                        }
                    }

                    // The confirmation is anchored on the menu button and runs DeleteProfileSet on
                    // confirm. The warning text stays empty when no other content is affected.
                    AppManagers
                        .UiManager
                        .Instance
                        .Canvases
                        .MainCanvas
                        .DeleteWarning
                        .SetWarning(_menuButton.RectTr(), DeleteProfileSet, "Delete",
                            warning);
                }
            }
        }

        /// <summary>
        /// The id must be in _files, because the indexer throws otherwise. OnDeleted is cleared
        /// before pooling so that a reused row cannot call back into this set.
        /// </summary>
        private void RemoveFile(Guid fileId)
        {
            var item = _files[fileId];
            item.OnDeleted = null;
            FileItemPool.Return(item);
            _files.Remove(fileId);
        }

        /// <summary>
        /// Also removes the profile from _productionProfile, so a later expand does not bring the
        /// row back. When the last row is gone, the whole set raises OnDeleted, and the remaining
        /// rows are then synced with the shortened list.
        /// </summary>
        private void DeleteSingleFileItem(InfoPanelProductionProfileItem item)
        {
            RemoveFile(item.ProductionProfileInfo.ContentId);

            _productionProfile = _productionProfile.Where(x => x.ContentId != item.ProductionProfileInfo.ContentId)
                .ToArray();
            if (_files.Count == 0)
            {
                OnDeleted?.Invoke();
            }

            SyncList(_productionProfile);
            ForceUpdateLayout();
        }

        /// <summary>
        /// Restyles this row and every current child row. Rows created later get their style from
        /// their own Init.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _profileSetLabel.StyleText(TextType.Regular);
            _menuButton.SetSelectableColors(SelectableStyle.Icon);
            _permissionVisualizer.SetTheme(style);
            _profileSetToggleIcon.GetComponent<Image>().StyleIcon(style);
            foreach (var fileUi in _files.Values)
            {
                fileUi.SetTheme(style);
            }

            // The hover color sits 20% of the way from UiLight toward UiActivePrimary.
            _hoverBackground.color = Color.Lerp(style.UiLight, style.UiActivePrimary, 0.2f);
            _selectedIndicator.color = style.UiActivePrimary;
        }

        /// <summary>
        /// Case-insensitive substring match on ProductionProfileName, made by lowercasing both
        /// sides. For example, "pump" matches "Main Pump". Empty or whitespace input shows every
        /// row. Only rows in _files are counted, so a collapsed set returns 0.
        /// </summary>
        public int SearchFiles(string search)
        {
            var isNullOrEmpty = search.IsNullOrWhitespace();
            var totalDisplaying = 0;

            if (isNullOrEmpty)
            {
                foreach (var data in _files.Values)
                {
                    totalDisplaying++;
                    data.gameObject.SetActive(true);
                }
            }
            else
            {
                var lowerCaseSearch = search.ToLower();
                foreach (var data in _files)
                {
                    var nameCheck = data.Value.ProductionProfileInfo.ProductionProfileName.ToLower().Contains(lowerCaseSearch);
                    totalDisplaying += nameCheck ? 1 : 0;
                    data.Value.gameObject.SetActive(nameCheck);
                }
            }

            ForceUpdateLayout();
            return totalDisplaying;
        }

        private readonly Dictionary<Guid, InfoPanelProductionProfileItem> _files =
            new Dictionary<Guid, InfoPanelProductionProfileItem>();

        /// <summary>
        /// Interaction is turned off while the request is pending. On failure it is turned back on,
        /// and on success it stays off while OnDeleted tells the owner to remove the row.
        /// </summary>
        private void DeleteProfileSet()
        {
            _canvasGroup.interactable = false;

            DataManagerFactory.GetPortfolioManager().DeleteProfileSet(ProfileSet, (success, message) =>
            {
                if (success)
                {
                    OnDeleted?.Invoke();
                    Debug.Log($"Successfully deleted {ProfileSet.Name} production profile");
                }
                else
                {
                    _canvasGroup.interactable = true;
                    Debug.LogError($"Failed deleting production profile. {message}");
                }
            });
        }


        /// <summary>
        /// Moving each row to the last sibling in sorted order leaves the transform order equal to
        /// the sort order, and the layout follows it.
        /// </summary>
        public void RefreshProductionProfileOrder(ProdSortType sortType, bool reverseSort)
        {
            foreach (var productionProfileItem in GetSorted(sortType, reverseSort))
            {
                productionProfileItem.transform.SetAsLastSibling();
            }
        }

        private void RefreshProductionProfilePermission()
        {
            foreach (var productionProfileItem in _files.Values)
            {
                productionProfileItem.RefreshPermissionVisualizer();
            }
        }

        /// <summary>
        /// Returns a lazy LINQ sequence over _files. Because the method is not an iterator, an
        /// unknown sort type throws as soon as it is called.
        /// </summary>
        private IEnumerable<InfoPanelProductionProfileItem> GetSorted(ProdSortType sortType, bool reverseSort)
        {
            switch (sortType)
            {
                case ProdSortType.ProfileName:
                    return reverseSort
                        ? _files.OrderByDescending(p => p.Value.ProductionProfileInfo.ProductionProfileName)
                            .Select(p => p.Value)
                        : _files.OrderBy(p => p.Value.ProductionProfileInfo.ProductionProfileName).Select(p => p.Value);

                case ProdSortType.ResourceClassName:
                    return reverseSort
                        ? _files.OrderByDescending(p => p.Value.ProductionProfileInfo.ResourceClassName)
                            .Select(p => p.Value)
                        : _files.OrderBy(p => p.Value.ProductionProfileInfo.ResourceClassName).Select(p => p.Value);

                // Sorts on the parsed integer, so "Sheet_10" comes after "Sheet_2", not before it
                // as plain string order would put it.
                case ProdSortType.SheetNumber:
                    return reverseSort
                        ? _files.OrderByDescending(p => GetSheetNumber(p.Value.ProductionProfileInfo.SheetName))
                            .Select(p => p.Value)
                        : _files.OrderBy(p => GetSheetNumber(p.Value.ProductionProfileInfo.SheetName))
                            .Select(p => p.Value);

                case ProdSortType.FileName:
                    return reverseSort
                        ? _files.OrderByDescending(p => p.Value.ProductionProfileInfo.FileName).Select(p => p.Value)
                        : _files.OrderBy(p => p.Value.ProductionProfileInfo.FileName).Select(p => p.Value);

                case ProdSortType.Source:
                    return reverseSort
                        ? _files.OrderByDescending(p => p.Value.ProductionProfileInfo.Source).Select(p => p.Value)
                        : _files.OrderBy(p => p.Value.ProductionProfileInfo.Source).Select(p => p.Value);

                case ProdSortType.Owner:
                    return reverseSort
                        ? _files.OrderByDescending(p => p.Value.ProductionProfileInfo.Owner).Select(p => p.Value)
                        : _files.OrderBy(p => p.Value.ProductionProfileInfo.Owner).Select(p => p.Value);

                case ProdSortType.YearRange:
                    return reverseSort
                        ? _files.OrderByDescending(p => p.Value.ProductionProfileInfo.DateRange).Select(p => p.Value)
                        : _files.OrderBy(p => p.Value.ProductionProfileInfo.DateRange).Select(p => p.Value);

                case ProdSortType.DateUpdated:
                    return reverseSort
                        ? _files.OrderByDescending(p => p.Value.ProductionProfileInfo.DateModified).Select(p => p.Value)
                        : _files.OrderBy(p => p.Value.ProductionProfileInfo.DateModified).Select(p => p.Value);

                default:
                    throw new ArgumentOutOfRangeException(nameof(sortType), sortType, null);
            }
        }

        /// <summary>
        /// The sheet number is the segment after the first underscore, so "Sheet_3" gives 3. Empty
        /// names and names containing "N/A" give 0 and sort first when ascending. Names without a
        /// numeric second segment also give 0.
        /// </summary>
        private int GetSheetNumber(string sheetName)
        {
            if (string.IsNullOrEmpty(sheetName) || sheetName.Contains("N/A"))
            {
                return 0;
            }

            var parts = sheetName.Split('_');
            // Only the second segment is read, so "A_2_3" gives 2, and "Sheet_x" gives 0.
            return parts.Length > 1 && int.TryParse(parts[1], out var number) ? number : 0;
        }

        /// <summary>
        /// Removing the listener keeps Init's AddListener from registering the click twice on a
        /// reused row. Collapsing here also returns the child rows.
        /// </summary>
        private void Clear()
        {
            _profileSetButton.onClick.RemoveListener(OnProfileSetSelected);
            ToggleExpanded(false);

            foreach (var fileId in _files.Keys)
                RemoveFile(fileId);

            ProfileSet = null;
            _selectedIndicator.enabled = false;
            _hoverBackground.enabled = false;
            IsSelected = false;
        }

        /// <summary>
        /// Unity calls this when the object is destroyed. The trigger is unregistered from the
        /// shared options popup, and Unity's bool check on _menuPopup skips the call when the popup
        /// was never assigned or is already destroyed.
        /// </summary>
        [UsedImplicitly]
        private void OnDestroy()
        {
            if (_menuPopup)
                _menuPopup.RemoveTrigger(_menuTrigger);
        }

        /// <summary>
        /// Selection visuals are ignored in the InfoPanel layout. Selecting hides the hover
        /// background, and IsSelected then blocks hover changes until the row is deselected.
        /// </summary>
        public void SetSelectedVisuals(bool isSelected)
        {
            if (LayoutType == ProdLayoutType.InfoPanel)
                return;
            _selectedIndicator.enabled = isSelected;
            _hoverBackground.enabled = false;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Hover highlighting applies only outside the InfoPanel layout and only to a row that is
        /// not selected.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (LayoutType == ProdLayoutType.InfoPanel)
                return;
            if (IsSelected)
                return;
            _isHovered = true;
            _hoverBackground.enabled = true;
        }

        /// <summary>
        /// Uses the same guards as OnPointerEnter, so a selected row keeps its indicator when the
        /// pointer leaves.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (LayoutType == ProdLayoutType.InfoPanel)
                return;
            if (IsSelected)
                return;
            _isHovered = false;
            _hoverBackground.enabled = false;
        }
    }
}
