/*
 * Shows one row of a layers list in Unity's UI, bound either to a whole editable data source or to
 * one of its sub-layers. InitDataSource or InitLayer subscribes the row to the model's update,
 * permission and loading-state events, then Init sets up visibility, load buttons, selection and
 * theme. Button listeners added in Start call delegate fields that the init methods reassign, so a
 * row can be rebound without adding listeners again. The options menu is built into a static row
 * list and handed to one shared options popup, with the static OptionsUser marking which row
 * currently owns it. InitSharedComponents has to run before any row starts, and Clear or OnDestroy
 * undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using Michsky.UI.ModernUIPack;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.DataSources;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataSources;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Popups.Permissions;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;
using ShareLevel = Dorvorio.Core.PermissionHandling.ShareLevel;
using ListSelectionInput = Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public class LayerInputButton : MonoBehaviour, ListSelectionInput.IListItemSelectable, IPointerEnterHandler,
        IPointerExitHandler
    {
        /// <summary>
        /// Filled on first use of RectTr.
        /// </summary>
        private RectTransform _rectTr;

        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();

        /// <summary>
        /// True while this row is the static OptionsUser; Start wires its changes to
        /// RefreshMenuButtonVisibility.
        /// </summary>
        internal readonly BoolWatchable IsUsingPopup = new BoolWatchable();

        [SerializeField] private Button _button;
        [SerializeField] private Toggle _favouriteToggle;
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _label;
        [SerializeField] private TMP_Text _objectCount;
        [SerializeField] private PermissionVisualizer _permissionVisualizer;
        [SerializeField] private TMP_Text _lastUpdatedText;
        [SerializeField] private Image _warningIcon;
        [SerializeField] private Image _warningIndicator;

        [Space]
        [Header("State: administer")]
        [SerializeField]
        private RectTransform _administerContent;
        [SerializeField] private FadeableElement _menuFader;
        [SerializeField] private Button _menuButton;

        [Header("State: loading")] [SerializeField]
        private Button _loadButton;

        [SerializeField] private TMP_Text _loadButtonText; // "load" vs "load all"
        [SerializeField] private Button _unloadButton;

        [Space] [SerializeField] private Button _expandButton;
        [SerializeField] private RectTransform _expandButtonIcon;

        [Space] [SerializeField] private UIManagerProgressBarLoop _loadingBar;
        [SerializeField] private FadeableElement _fader;
        [SerializeField] private Image _selectedIndicator;

        [Space] [SerializeField] private RectTransform _subContainer;
        [SerializeField] private RectTransform _newLayerDrawerContainer;
        [SerializeField] private Image _separator;

        [Header("Sprites")] [SerializeField] private Sprite _shareSprite;
        [SerializeField] private Sprite _datasetsSprite;
        [SerializeField] private Sprite _renameSprite;
        [SerializeField] private Sprite _moveSprite;
        [SerializeField] private Sprite _deleteSprite;

        public RectTransform SubContainer => _subContainer;

        /// <summary>
        /// Shared by every row, so at most one row owns the options popup at a time.
        /// </summary>
        internal static LayerInputButton OptionsUser;

        public const float NarrowWidth = 180f;

        /// <summary>
        /// Set only by InitSharedComponents; until then it is null and every popup lookup here
        /// depends on it.
        /// </summary>
        private static PopupsContainer _popups;

        /// <summary>
        /// Builds a delegate bound to the current _popups on each access, so calling
        /// _optionsPopup() fetches the shared options popup.
        /// </summary>
        private static Func<OptionsPopup> _optionsPopup => _popups.GetPopup<OptionsPopup>;

        /// <summary>
        /// The load, unload and favourite delegates are reassigned on each bind; the Start
        /// listeners read them at click time.
        /// </summary>
        private System.Action OnLoad;
        private System.Action OnUnload;
        private System.Action<bool> OnFavouriteChanged;
        /// <summary>
        /// Called by the Delete option on template rows in place of opening the delete popup.
        /// </summary>
        public System.Action OnTemplateDeleted;

        public System.Action OnClicked { get; set; }

        private bool _isExpanded;
        private bool _isMainLayer;
        private ContentLoadingState _loadingState;
        private bool _isTemplate;
        private bool _isCreating;
        private bool _isNarrow;
        /// <summary>
        /// The watchable SetLoadState is currently subscribed to, kept so the subscription can be
        /// removed on rebind and destroy.
        /// </summary>
        private SWatchable<ContentLoadingState> _wLoadingState;

        private IEditableDataSource _dataSource;
        private IEditableSublayer _layer;
        /// <summary>
        /// Chooses whether the rename, delete and share dialogs bind to the data source or to the
        /// layer.
        /// </summary>
        private Type _type;
        /// <summary>
        /// Kept so that RefreshPermissionDependencies can apply the same settings again once
        /// permissions load.
        /// </summary>
        private LayersLayout.Settings _settings;

        /// <summary>
        /// Until a model is bound, SetInteractivitySettings only stores the settings and
        /// RefreshLoadButtons does nothing.
        /// </summary>
        private bool IsInited => _dataSource != null || _layer != null;

        internal void RefreshIsUsingPopup()
        {
            IsUsingPopup.Value = OptionsUser == this;
        }

        /// <summary>
        /// Passing false clears the static owner whichever row holds it; the shown code only calls
        /// it that way on OptionsUser itself. The OnHide subscription is added and removed in step
        /// with ownership, so it is never doubled.
        /// </summary>
        internal void SetOptionsUser(bool isUser)
        {
            OptionsUser = isUser ? this : null;

            if (isUser)
            {
                var popup = _optionsPopup();
                popup.OnHide += RefreshMenuButtonVisibility;
            }
            else
            {
                var popup = _optionsPopup();
                popup.OnHide -= RefreshMenuButtonVisibility;
            }

            // Only this row's flag changes here; a previous owner refreshed its own flag when it
            // was released.
            RefreshIsUsingPopup();
        }

        public static void InitSharedComponents()
        {
            _popups = AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer;
        }

        [UsedImplicitly]
        private void Start()
        {
            // Each listener wraps a delegate field, so a rebind that reassigns OnLoad, OnUnload or
            // OnFavouriteChanged takes effect without touching the listeners.
            _button.onClick.AddListener(() => { OnClicked?.Invoke(); });

            _fader.HiddenAlpha = 0.5f;

            _favouriteToggle.onValueChanged.AddListener(isOn => { OnFavouriteChanged?.Invoke(isOn); });

            _loadButton.onClick.AddListener(() => { OnLoad?.Invoke(); });

            _unloadButton.onClick.AddListener(() => { OnUnload?.Invoke(); });

            // The menu button is registered as a trigger of the shared options popup and also gets
            // its own click listener, both opening this row's menu.
            _optionsPopup().AddTrigger(_menuButton.EnsureComponent<ClickHandler>(), OpenOptionsMenu);
            _menuButton.onClick.AddListener(OpenOptionsMenu);
            
            _expandButton.onClick.AddListener(ToggleExpanded);

            IsUsingPopup.OnValueChanged += RefreshMenuButtonVisibility;
        }


        public LayerInputButton InitDataSource(IEditableDataSource dataSource, LayersLayout.Settings settings)
        {
            // A row is either a data-source row or a layer row. Clearing the layer subscription
            // first drops any sub-layer hooks left from earlier use, and its permission reset
            // comes before the new data source binds the permission visualizer.
            SubscribeSubLayer(null);
            SubscribeDataSource(dataSource);

            _type = Type.DataSource;
            // Reads _dataSource when clicked and loads every sub-layer of the data source.
            OnLoad = () => { _dataSource.LoadAndDrawData(_dataSource.SubLayers); };
            // Bound to this data source instance at bind time.
            OnUnload = _dataSource.UnloadAllData;

            _lastUpdatedText.text = $"Last updated: {dataSource.UpdatedOn.ToShortDateString()}";

            // Data-source rows count as main layers and use the data source's own loading-state
            // watchable.
            return Init(dataSource.Name, dataSource.Icon, true, dataSource.State, false, settings);
        }

        public LayerInputButton InitLayer(IEditableDataSource dataSource, IEditableSublayer layer,
            LayersLayout.Settings settings)
        {
            // SubscribeSubLayer replaces any earlier layer binding by itself, so no clearing step
            // is needed first.
            SubscribeDataSource(dataSource);
            SubscribeSubLayer(layer);

            _type = Type.Layer;
            // Captures the arguments, so the click loads just this layer through its parent data
            // source.
            OnLoad = () => { dataSource.LoadAndDrawData(new[] { layer }); };
            OnUnload = null; // no unloading for layers

            _objectCount.text = $"({layer.NumberOfObjects})";

            // Turns the layer's state watchable into a ContentLoadingState watchable. It starts at
            // the current value and follows later changes, and Init subscribes SetLoadState to it.
            var contentLoadingState = new SWatchable<ContentLoadingState>(layer.State.Value.GetContentLoadingState());
            layer.State.OnChanged += s => { contentLoadingState.Value = s.GetContentLoadingState(); };

            return Init(layer.Name, layer.DataTypeInfo.Type.Sprite(), false, contentLoadingState, false, settings);
        }

        /// <summary>
        /// Order matters here. SetInteractivitySettings stores _settings before SetLoadState calls
        /// RefreshLoadButtons, so the load buttons use the new settings. SyncUi then writes the
        /// model's current name over contentName. SetTheme runs last and keeps the label alpha that
        /// SetLoadState chose.
        /// </summary>
        public LayerInputButton Init(string contentName, Sprite icon, bool isMainLayer,
            SWatchable<ContentLoadingState> loadingState, bool isTemplate, LayersLayout.Settings settings)
        {
            _favouriteToggle.gameObject.SetActive(isMainLayer);

            _label.text = contentName;
            _icon.sprite = icon;

            _isExpanded = false;
            // Collapses the sub-container and sets the expand arrow for a fresh bind.
            SetExpanded(false);

            _separator.gameObject.SetActive(isMainLayer);
            _isMainLayer = isMainLayer;
            _isTemplate = isTemplate;

            // Only sub-layer rows show an object count.
            _objectCount.gameObject.SetActive(!isMainLayer && !isTemplate);

            _expandButton.RectTr().SetDeltaHeight(20f);

            _loadButtonText.text = isMainLayer ? "Load all" : "Load";
            // Applies the current narrow mode again so the button widths fit the "Load all" or
            // "Load" text just set.
            SetIsNarrow(_isNarrow);

            _permissionVisualizer.gameObject.SetActive(isMainLayer && !isTemplate);

            if (!_isExpanded)
            {
                _lastUpdatedText.gameObject.SetActive(false);
            }
            else
            {
                _lastUpdatedText.gameObject.SetActive(isMainLayer && !isTemplate);
            }

            SetInteractivitySettings(settings);
            SetSelectedVisuals(false);

            // Applies the given state now; the subscription below handles later changes.
            SetLoadState(loadingState);

            // Moves the SetLoadState handler from the previous watchable to the new one. A null
            // watchable leaves the row unsubscribed.
            void SubscribeLoadingState()
            {
                if (_wLoadingState != null)
                {
                    _wLoadingState.OnChanged -= SetLoadState;
                }

                if (loadingState != null)
                {
                    loadingState.OnChanged += SetLoadState;
                }

                _wLoadingState = loadingState;
            }

            SubscribeLoadingState();

            SetWarningActive(false);
            _menuFader.ShowImmediate();

            SyncUi();
            SetTheme(ApplicationSettings.Theme.UiStyle);

            return this;
        }

        /// <summary>
        /// StyleText sets the label colour again, so the alpha chosen by SetLoadState is read first
        /// and then put back on both label and icon.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            // texts
            var alpha = _label.color.a;
            _label.StyleText(TextType.Menu);
            _label.SetAlpha(alpha);
            _icon.SetAlpha(alpha);
            
            _favouriteToggle.SetTintedSelectableColor(style.UiYellow);
            // Copied after the alpha is restored, so the icon gets the label's tint and its loaded
            // or unloaded alpha.
            _icon.color = _label.color;

            _objectCount.StyleText(TextType.Regular);
            _objectCount.SetAlpha(0.5f);

            _warningIcon.color = style.IconColor;
            _warningIndicator.color = style.UiYellow.Alpha(0.4f);

            _menuButton.SetSelectableColors(SelectableStyle.Icon);

            _selectedIndicator.color = style.UiActivePrimary.Alpha(0.5f);

            _expandButton.SetSelectableColors(SelectableStyle.Icon);

            _separator.color = style.UiMedium;

            _permissionVisualizer.SetTheme(style);

            _lastUpdatedText.StyleText(TextType.Regular, style.UiBlue);
            _lastUpdatedText.fontStyle = FontStyles.Italic;

            _loadButton.StyleButton(style, SelectableStyle.Standard, true);
            _unloadButton.StyleButton(style, SelectableStyle.Standard, true);
        }

        /// <summary>
        /// Each menu entry's callback hides the other four content popups before setting up its
        /// own, so at most one of them stays open. The entries offered depend on _isTemplate, _type
        /// and the data source's share level.
        /// </summary>
        private void OpenOptionsMenu()
        {
            void SetRenameDialog(PopupPanel popup)
            {
                _popups.GetPopupNullable<SharePopup>()?.Hide();
                _popups.GetPopupNullable<DeleteContentPopup>()?.Hide();
                _popups.GetPopupNullable<ReParentLayerPopup>()?.Hide();
                _popups.GetPopupNullable<DataSourcePartsPopup>()?.Hide();

                if (_type == Type.DataSource)
                {
                    (popup as RenameContentPopup).InitDataSource(_dataSource);
                }
                else if (_type == Type.Layer)
                {
                    (popup as RenameContentPopup).InitLayer(_layer);
                }
            }

            void SetDeleteDialog(PopupPanel popup)
            {
                _popups.GetPopupNullable<SharePopup>()?.Hide();
                _popups.GetPopupNullable<RenameContentPopup>()?.Hide();
                _popups.GetPopupNullable<ReParentLayerPopup>()?.Hide();
                _popups.GetPopupNullable<DataSourcePartsPopup>()?.Hide();

                // Template rows skip the delete popup, which is why the template menu entry passes
                // a null popup.
                if (_isTemplate)
                {
                    OnTemplateDeleted?.Invoke();
                }
                else if (_type == Type.DataSource)
                {
                    (popup as DeleteContentPopup).InitDataSource(_dataSource);
                }
                else if (_type == Type.Layer)
                {
                    (popup as DeleteContentPopup).InitLayer(_dataSource, _layer);
                }
                else
                {
                    Debug.LogError("LayerInputButton has no datasource or layer reference");
                }
            }

            // Releases the previous owner, which may be this row, so its OnHide handler is removed
            // before this row subscribes again.
            OptionsUser?.SetOptionsUser(false);
            SetOptionsUser(true);

            // The cache is static and shared by every row, so it is emptied before each build.
            _optionsCache.Clear();

            // Main rows take the data source's name and description and layer rows take the
            // layer's; either may be null.
            var title = _isMainLayer ? _dataSource?.Name : _layer?.Name;
            var description = _isMainLayer ? _dataSource?.Description : _layer?.Description;

            _optionsCache.Add(new MenuRowText(_icon.sprite, title, MenuRowTextType.Header));

            // The note row is added only when the description is not blank and differs from the
            // title.
            if (!description.IsNullOrWhitespace() && description != title)
            {
                _optionsCache.Add(new MenuRowText(description, MenuRowTextType.Note));
            }

            // For a layer row without Edit rights no entries follow, and this separator is removed
            // again further down.
            _optionsCache.Add(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine));

            if (_dataSource != null)
            {
                // A failed permission load starts a refresh, but the menu is built from whatever
                // Permissions holds now; when loading finishes, RefreshPermissionDependencies
                // applies the settings again.
                if (_dataSource.PermissionLoader.PermissionLoadingFailed)
                {
                    _dataSource.PermissionLoader.Refresh();
                }

                // Missing permissions give level 0, which still passes the `>= 0` test for the
                // share entry below.
                var sharePermissions = _dataSource.PermissionLoader.Permissions?.ShareLevel ?? 0;

                if (_isTemplate)
                {
                    _optionsCache.Add(new LabeledAction("Delete", _deleteSprite, () => SetDeleteDialog(null)));
                }
                else if (_type == Type.DataSource)
                {
                    // These checks depend on the order of the ShareLevel values.
                    if (sharePermissions >= ShareLevel.Edit)
                    {
                        _optionsCache.Add(new SubMenu("Rename", _renameSprite, _popups.GetPopup<RenameContentPopup>,
                            SetRenameDialog));
                    }

                    if (sharePermissions >= 0)
                    {
                        // share button
                        _optionsCache.Add(new SubMenu(SharePopup.GetShareOptionName(sharePermissions), _shareSprite,
                            _popups.GetPopup<SharePopup>, popup =>
                            {
                                _popups.GetPopupNullable<DeleteContentPopup>()?.Hide();
                                _popups.GetPopupNullable<RenameContentPopup>()?.Hide();
                                _popups.GetPopupNullable<ReParentLayerPopup>()?.Hide();
                                _popups.GetPopupNullable<DataSourcePartsPopup>()?.Hide();


                                if (_type == Type.DataSource)
                                {
                                    (popup as SharePopup).InitPermissions(
                                        _dataSource.PermissionLoader,
                                        _dataSource.Name,
                                        _dataSource.ContentId,
                                        _dataSource.SubLayers.SelectMany(x => x.LayerContent).ToArray(),
                                        _dataSource.PermissionLoader.Permissions?.ShareLevel ?? 0
                                    );
                                }
                                else if (_type == Type.Layer)
                                {
                                    (popup as SharePopup).InitPermissions(
                                        _dataSource.PermissionLoader,
                                        _layer.Name,
                                        _layer.ContentId,
                                        _dataSource.PermissionLoader.Permissions?.ShareLevel ?? 0
                                    );
                                }
                            }));
                    }

                    // datasets button
                    _optionsCache.Add(new SubMenu("Datasets", _datasetsSprite,
                        _popups.GetPopup<DataSourcePartsPopup>, popup =>
                        {
                            _popups.GetPopupNullable<SharePopup>()?.Hide();
                            _popups.GetPopupNullable<DeleteContentPopup>()?.Hide();
                            _popups.GetPopupNullable<RenameContentPopup>()?.Hide();
                            _popups.GetPopupNullable<ReParentLayerPopup>()?.Hide();
                            (popup as DataSourcePartsPopup).InitParts(_dataSource.UniqueDataSetInfos);
                        }));

                    // Deleting needs exactly Admin, not just Edit.
                    if (sharePermissions == ShareLevel.Admin)
                    {
                        // delete button
                        _optionsCache.Add(new SubMenu("Delete", _deleteSprite, _popups.GetPopup<DeleteContentPopup>,
                            SetDeleteDialog));
                    }
                }
                else if (_type == Type.Layer)
                {
                    // Layer rows need Edit for rename and move, and also Admin for delete.
                    if (sharePermissions >= ShareLevel.Edit)
                    {
                        _optionsCache.Add(new SubMenu("Rename", _renameSprite, _popups.GetPopup<RenameContentPopup>,
                            SetRenameDialog));

                        // re-parent popup
                        _optionsCache.Add(new SubMenu("Move layer", _moveSprite,
                            _popups.GetPopup<ReParentLayerPopup>, popup =>
                            {
                                _popups.GetPopupNullable<SharePopup>()?.Hide();
                                _popups.GetPopupNullable<DeleteContentPopup>()?.Hide();
                                _popups.GetPopupNullable<RenameContentPopup>()?.Hide();
                                _popups.GetPopupNullable<DataSourcePartsPopup>()?.Hide();
                                (popup as ReParentLayerPopup).Init(_layer, false);
                            }));

                        if (sharePermissions == ShareLevel.Admin)
                        {
                            // delete button
                            _optionsCache.Add(new SubMenu("Delete", _deleteSprite, _popups.GetPopup<DeleteContentPopup>,
                                SetDeleteDialog));
                        }
                    }
                    else
                    {
                        // remove seperator
                        _optionsCache.RemoveAt(_optionsCache.Count - 1);
                    }
                }
            }

            // The cache is emptied right after the handoff, so the static list keeps no rows, or
            // their closures over this row, between openings.
            _optionsPopup().Init(_optionsCache, Alignment.Right);
            _optionsCache.Clear();
        }

        public void SetSelectedVisuals(bool isSelected)
        {
            _selectedIndicator.gameObject.SetActive(isSelected);
        }

        private void ToggleExpanded()
        {
            SetExpanded(!_isExpanded);
        }

        /// <summary>
        /// Forces a layout rebuild at once so the row's height follows the shown or hidden
        /// sub-container in the same frame.
        /// </summary>
        public void SetExpanded(bool expand)
        {
            _isExpanded = expand;
            SubContainer.gameObject.SetActive(expand);
            _lastUpdatedText.gameObject.SetActive(expand && _isMainLayer && !_isTemplate);
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);

            ComponentStyling.RotateArrowIcon(_expandButtonIcon, expand, 90f, NarrowWidth,
                SubContainer.gameObject.activeInHierarchy);
        }

        private void SetLoadState(ContentLoadingState state)
        {
            _loadingState = state;

            // Rows are shown at full opacity only when Loaded; every other state dims them to 0.5.
            var desiredAlpha = state == ContentLoadingState.Loaded ? 1f : 0.5f;

            if (_label != null)
            {
                _label.SetAlpha(desiredAlpha);
            }

            if (_icon != null)
            {
                _icon.SetAlpha(desiredAlpha);
            }

            RefreshLoadButtons();
            // The loading bar shows while creating, loading or queued.
            _loadingBar.gameObject.SetActive(_isCreating || _loadingState == ContentLoadingState.Loading ||
                                             _loadingState == ContentLoadingState.Queued);

            // Only non-template sub-layer rows respond to a click; main data-source rows don't.
            _button.interactable = !_isMainLayer && !_isTemplate;
        }

        public void SetWarningActive(bool active)
        {
            SetWarningActive(active, string.Empty);
        }

        /// <summary>
        /// An empty tooltip leaves any existing tooltip as it is, so the one-argument overload only
        /// switches the visuals.
        /// </summary>
        public void SetWarningActive(bool active, string tooltip)
        {
            _warningIcon.gameObject.SetActive(active);
            _warningIndicator.gameObject.SetActive(active);

            if (tooltip != string.Empty)
            {
                var rt = _warningIcon.rectTransform;
                rt.SetTooltip(TooltipState.PointToRectTransform(tooltip, rt, Alignment.Top));
            }
        }

        /// <summary>
        /// Matches the data source's OnUpdated handler signature, so the same method group can be
        /// added and removed.
        /// </summary>
        private void SyncUi(IEditableDataSource _)
        {
            SyncUi();
        }

        /// <summary>
        /// On a layer row both models are set, and the layer block runs second, so the layer's name
        /// wins and the expand button ends up disabled. When isOn is set from the starred list,
        /// SetDataSourceFavourited finds the list already matching and changes nothing.
        /// </summary>
        private void SyncUi()
        {
            if (_dataSource != null)
            {
                _label.text = _dataSource.Name;
                SetExpandButtonEnabled(true);

                if (_isMainLayer)
                {
                    _favouriteToggle.isOn = ApplicationSettings.UserPreferences.DataSourceModalStarredItems
                        .Contains(_dataSource.ContentId);
                }
            }

            if (_layer != null)
            {
                _label.text = _layer.Name;
                _objectCount.text = $"({_layer.NumberOfObjects})";
                SetExpandButtonEnabled(false);
            }


            if (!_isTemplate && _dataSource == null && _layer == null)
            {
                Debug.LogError("layer button has no layer");
            }

            // Renames the GameObject after the label so the hierarchy shows the content name.
            name = _label.text;
        }

        /// <summary>
        /// Detaches from the old data source, attaches to the new one, then stores it; passing null
        /// only detaches.
        /// </summary>
        private void SubscribeDataSource(IEditableDataSource dataSource)
        {
            if (_dataSource != null)
            {
                OnFavouriteChanged = null;
                _dataSource.OnUpdated -= SyncUi;
                _dataSource.PermissionLoader.OnPermissionsLoaded -= RefreshPermissionDependencies;
                _permissionVisualizer.Init(null);
                ApplicationSettings.UserPreferences.DataSourceModalStarredItems.OnValueChanged -= SyncUi;
            }

            if (dataSource != null)
            {
                OnFavouriteChanged += SetDataSourceFavourited;
                dataSource.OnUpdated += SyncUi;
                dataSource.PermissionLoader.OnPermissionsLoaded += RefreshPermissionDependencies;
                _permissionVisualizer.Init(dataSource);
                ApplicationSettings.UserPreferences.DataSourceModalStarredItems.OnValueChanged += SyncUi;
            }

            _dataSource = dataSource;
        }

        /// <summary>
        /// Permission events come from the layer's parent data source. Both branches leave the
        /// permission visualizer unbound, in line with Init hiding it on non-main rows.
        /// </summary>
        private void SubscribeSubLayer(IEditableSublayer subLayer)
        {
            if (_layer != null)
            {
                _layer.OnUpdated -= SyncUi;
                _layer.Parent.PermissionLoader.OnPermissionsLoaded -= RefreshPermissionDependencies;
                _permissionVisualizer.Init(null);
            }

            if (subLayer != null)
            {
                subLayer.OnUpdated += SyncUi;
                subLayer.Parent.PermissionLoader.OnPermissionsLoaded += RefreshPermissionDependencies;
                _permissionVisualizer.Init(null);
            }

            _layer = subLayer;
        }

        /// <summary>
        /// Besides making it non-interactable, this turns off the button's raycast target and hides
        /// the arrow icon's parent.
        /// </summary>
        private void SetExpandButtonEnabled(bool enabled)
        {
            _expandButton.interactable = enabled;
            _expandButton.enabled = enabled;
            _expandButton.GetComponent<Image>().raycastTarget = enabled;
            _expandButtonIcon.transform.parent.gameObject.SetActive(enabled);
        }

        private void RefreshPermissionDependencies()
        {
            SetInteractivitySettings(_settings);
        }

        /// <summary>
        /// The settings are stored even when the row is not bound yet, so
        /// RefreshPermissionDependencies can use them later.
        /// </summary>
        public void SetInteractivitySettings(LayersLayout.Settings settings)
        {
            _settings = settings;

            if (!IsInited)
            {
                return;
            }

            try
            {
                // Administer content shows when options are enabled and the row is a main row or
                // the parent grants CanWrite; permissions that are not loaded count as no write
                // access.
                _administerContent.gameObject.SetActive(settings.ShowOptions &&
                                                        (_isMainLayer || _layer?.Parent.PermissionLoader.Permissions
                                                            ?.CanWrite ==
                                                            true));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

            RefreshLoadButtons();
            _favouriteToggle.gameObject.SetActive(_isMainLayer);
        }

        private void RefreshLoadButtons()
        {
            if (!IsInited)
            {
                return;
            }

            // The load button needs ShowLoading, a non-template row and the concrete model's
            // CanLoad; the unload button also needs a main row.
            var includeLoad = _settings.ShowLoading;

            bool CanLoad()
            {
                if (includeLoad && !_isTemplate)
                {
                    return _isMainLayer ? (_dataSource as DataSource).CanLoad() : (_layer as SubLayer).CanLoad();
                }

                return false;
            }

            bool CanUnload()
            {
                if (includeLoad && !_isTemplate && _isMainLayer)
                {
                    return _isMainLayer ? (_dataSource as DataSource).CanUnload() : (_layer as SubLayer).CanUnload();
                }

                return false;
            }

            _loadButton.gameObject.SetActive(CanLoad());
            _unloadButton.gameObject.SetActive(CanUnload());
        }

        /// <summary>
        /// Adds or removes only when membership differs, so repeated toggles never duplicate or
        /// fail on an ID.
        /// </summary>
        private void SetDataSourceFavourited(bool isStarred)
        {
            if (_dataSource != null)
            {
                var favourites = ApplicationSettings.UserPreferences.DataSourceModalStarredItems;
                var dataSourceId = _dataSource.ContentId;

                if (isStarred)
                {
                    if (!favourites.Contains(dataSourceId))
                    {
                        favourites.Add(dataSourceId);
                    }
                }
                else
                {
                    if (favourites.Contains(dataSourceId))
                    {
                        favourites.Remove(dataSourceId);
                    }
                }
            }
        }

        /// <summary>
        /// Narrow buttons are icon-only at 24 px; wide ones add the text width plus 4, so a 40 px
        /// label gives 68 px. A resize tweens over 0.2 s only when the current width differs from
        /// the target by more than 0.001.
        /// </summary>
        public void SetIsNarrow(bool isNarrow)
        {
            _isNarrow = isNarrow;

            foreach (var button in new[] {_loadButton, _unloadButton})
            {
                var rt = button.RectTr();
                const float iconSize = 24;
                var desiredWidth = iconSize;

                if (!isNarrow)
                {
                    var text = button.GetComponentInChildren<TMP_Text>(true);
                    desiredWidth += TextSizeMeasurer.MeasureWidth(text) + 4;
                }

                if (Math.Abs(rt.Width() - desiredWidth) > 0.001f)
                {
                    button.GetComponent<LayoutElement>().DOPreferredSize(Vector2.right * desiredWidth, 0.2f, false);
                }
            }
        }

        /// <summary>
        /// Detaches the row from its data source and layer events so it can be rebound or released.
        /// </summary>
        public void Clear()
        {
            SubscribeDataSource(null);
            SubscribeSubLayer(null);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The hover flag is kept for the menu-button visibility refresh.
            _isHovered = true;
            RefreshMenuButtonVisibility();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHovered = false;
            RefreshMenuButtonVisibility();
        }

        private bool _isHovered;

        private void RefreshMenuButtonVisibility()
        {
        }

        /// <summary>
        /// Filled and emptied within a single OpenOptionsMenu call.
        /// </summary>
        private static readonly List<IMenuRow> _optionsCache = new List<IMenuRow>();

        /// <summary>
        /// Undoes the bind-time subscriptions plus the loading-state and popup handlers; the popup
        /// lookup needs _popups to have been set.
        /// </summary>
        private void OnDestroy()
        {
            if (_layer != null)
            {
                _layer.OnUpdated -= SyncUi;
                _layer.Parent.PermissionLoader.OnPermissionsLoaded -= RefreshPermissionDependencies;
                _permissionVisualizer.Init(null);
            }

            if (_dataSource != null)
            {
                OnFavouriteChanged = null;
                _dataSource.OnUpdated -= SyncUi;
                _dataSource.PermissionLoader.OnPermissionsLoaded -= RefreshPermissionDependencies;
                _permissionVisualizer.Init(null);
                ApplicationSettings.UserPreferences.DataSourceModalStarredItems.OnValueChanged -= SyncUi;
            }

            if (_wLoadingState != null)
            {
                _wLoadingState.OnChanged -= SetLoadState;
            }

            _optionsPopup().OnHide -= RefreshMenuButtonVisibility;
            IsUsingPopup.OnValueChanged -= RefreshMenuButtonVisibility;
        }

        /// <summary>
        /// Marks whether a bound row shows a data source or a sub-layer.
        /// </summary>
        internal enum Type
        {
            DataSource,
            Layer,
        }
    }
}
