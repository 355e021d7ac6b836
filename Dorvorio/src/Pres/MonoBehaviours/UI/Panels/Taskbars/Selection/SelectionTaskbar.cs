/*
 * Drives a taskbar with three sections: actions for the current selection, a reset for custom
 * visibility, and an indicator for active filters. InitBase must run once before use, because it
 * caches SelectionManager and subscribes to events from the selection, tag, content and filter
 * managers. Each handler stores one flag, shows or hides its section and calls
 * RefreshTaskbarActive, which shows the whole bar while any flag is set. On each selection change,
 * one pooled options drawer per DataType in the selection is created or released and then refilled
 * with that type's objects.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.DocumentImport;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Inspector;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.Selection {
    public class SelectionTaskbar : TaskbarBase {
        [SerializeField] private Image _bg;

        [Header("Selection")]
        [SerializeField] private RectTransform _selectionContainer;
        [SerializeField] private DrawerRect _selectionDrawer;
        [SerializeField] private RectTransform _selectionActionDrawersContainer;
        [SerializeField] private DataTypeOptionsDrawer _dataTypeOptionsDrawerPrefab;
        [SerializeField] private Button _clearSelectionButton;

        [Space]
        [SerializeField] private Button _openAttributeTableButton;
        [SerializeField] private Button _openProductionProfilesButton;
        [SerializeField] private RadioButtonGroup _visibilityRadioButtons;

        [Header("Custom visibility")]
        [SerializeField] private RectTransform _customVisibilityContainer;
        [SerializeField] private Button _resetCustomVisibilityButton;


        [Header("Active Filter visibility")]
        [SerializeField] private RectTransform _activeFilterIndicatorContainer;
        [SerializeField] private Button _resetAllActiveFiltersButton;

        [Header("Other ui elements")]
        [SerializeField] private TMP_Text[] _text;
        /// <summary>
        /// Index 0 is the divider above the custom visibility section and index 1 is the divider
        /// above the filter section; RefreshTaskbarActive relies on both existing.
        /// </summary>
        [SerializeField] private Image[] _borders;

        [SerializeField] private Image _filterInfo;

        /// <summary>
        /// Null until InitBase runs; every handler below reads it.
        /// </summary>
        internal SelectionManager _selectionMan;

        public void InitBase() {
            _selectionMan = SelectionManager.Instance;

            _selectionMan.AnySelected.OnChanged += SetHasSelectionVisuals;
            // The OnChanged subscription only reports later changes, so the current state is
            // applied once here.
            SetHasSelectionVisuals(_selectionMan.AnySelected);

            _selectionMan.OnSelectionChanged += UpdateSelectionActions;

            _selectionDrawer.AutoInit();
            _selectionDrawer.Close();

            _clearSelectionButton.onClick.AddListener(_selectionMan.ClearSelection);

            // New drawers subscribe their expansion changes to RefreshHeight so the selection
            // drawer resizes when one expands; returned drawers are only deactivated, and Get
            // leaves reactivation to the caller.
            _dataTypeOptionsDrawerPool = new Pool<DataTypeOptionsDrawer>(
                () => {
                    DataTypeOptionsDrawer drawer = Instantiate(original: _dataTypeOptionsDrawerPrefab,
                        parent: _selectionActionDrawersContainer);
                    drawer.IsExpanded.OnValueChanged += _selectionDrawer.RefreshHeight;
                    return drawer;
                },
                _ => { },
                i => i.gameObject.SetActive(false));

            _visibilityRadioButtons.OnValueChanged += OnVisibilityRadioButtonsValueChanged;
            // Children 1 and 2 of the radio group are labelled as show-only-selected and
            // hide-selected, and the handler casts the radio index straight to
            // TagVisibilityControlType, so the child order must match that enum.
            RectTransform showOnlySelected = _visibilityRadioButtons.transform.GetChild(1).RectTr();
            RectTransform hideSelected = _visibilityRadioButtons.transform.GetChild(2).RectTr();
            showOnlySelected.SetTooltip(TooltipState.PointToRectTransform("Show only selected", showOnlySelected, Core.Util.Alignment.Top));
            hideSelected.SetTooltip(TooltipState.PointToRectTransform("Hide selected", hideSelected, Core.Util.Alignment.Top));

            TagsManager.Instance.VisibilityType.OnChanged += type => {
                // Any visibility mode other than ActiveTags puts the radio group back on its first
                // option so it no longer shows a selection-based mode.
                if (type != TagVisibilityControlType.ActiveTags) {
                    _visibilityRadioButtons.Value = 0;
                }
            };

            _openAttributeTableButton.onClick.AddListener(() => {
                UiManager.Instance.AddToDataTable(_selectionMan.SelectedMapObjects.Cast<MapObject>());
            });
            _openProductionProfilesButton.onClick.AddListener(() => {
                // Only objects whose DataType is supported by the production profile import are
                // passed to the portfolio view.
                MapObject[] mapObjects = _selectionMan.SelectedMapObjects
                    .Where(m => ProductionProfileImportUi.SupportedDataTypes.Contains(m.DataType))
                    .Cast<MapObject>()
                    .ToArray();

                PortfolioViewModal.OpenAndLoad(mapObjects);
                _selectionDrawer.Close();
            });

            _resetCustomVisibilityButton.onClick.AddListener(ContentManager.Instance.ResetAllCustomVisibility);

            _resetAllActiveFiltersButton.onClick.AddListener(ResetAllFilters);

            ContentManager.Instance.HasOverriddenIsActive.OnChanged += SetHasCustomVisibilityVisuals;

            FilterManager.Instance.OnFilterToggled += SetFilterAppliedVisuals;

            // Applies the current custom visibility state, which the subscription alone would not
            // report.
            SetHasCustomVisibilityVisuals(ContentManager.Instance.HasOverriddenIsActive);
        }

        /// <summary>
        /// Height of the bar in its collapsed state.
        /// </summary>
        public override float BaseHeight { get; } = 28;

        /// <summary>
        /// Holds exactly one drawer for each DataType present in the current selection;
        /// UpdateSelectionActions keeps its keys in step with the selection.
        /// </summary>
        private readonly Dictionary<DataType, DataTypeOptionsDrawer> _activeOptionsDrawers = new();

        private Pool<DataTypeOptionsDrawer> _dataTypeOptionsDrawerPool;

        public void SetTheme(IUiStyle style) {
            _bg.color = style.UiDark;
            _openAttributeTableButton.StyleButton(style, SelectableStyle.Dark);
            _openProductionProfilesButton.StyleButton(style, SelectableStyle.Dark);
            _selectionDrawer.SetTheme(style);
            _selectionDrawer.Content.GetComponent<Image>().color = style.UiMedium;
            _clearSelectionButton.StyleButton(style);
            _resetCustomVisibilityButton.StyleButton(style);
            _resetAllActiveFiltersButton.StyleButton(style);
            _visibilityRadioButtons.SetTheme(style);

            foreach (DataTypeOptionsDrawer drawer in _activeOptionsDrawers.Values) {
                drawer.SetTheme(style);
            }

            _text.StyleText(TextType.Regular);
            _borders.StyleBorders(style);
        }

        /// <summary>
        /// Hides the taskbar if none of the visibilities are overriden
        /// </summary>
        private void RefreshTaskbarActive() {
            // The bar stays visible while any of the three sections has something to show.
            SetActive(_hasSelection || _hasCustomVisibility || _hasActiveFilters);

            // The first divider is needed only when the selection and custom visibility sections
            // are both visible.
            _borders[0].gameObject.SetActive(_hasSelection && _hasCustomVisibility);
            // The second divider is shown when the filter section sits below either of the other
            // sections; with a selection and filters but no custom visibility, divider 0 is hidden
            // and divider 1 is shown.
            _borders[1].gameObject.SetActive((_hasSelection && _hasActiveFilters) || (_hasCustomVisibility && _hasActiveFilters));
        }

        private bool _hasSelection;

        /// <summary>
        /// Shows/Hides the selection settings box based on if something is selected
        /// </summary>
        private void SetHasSelectionVisuals(bool hasSelection) {
            _hasSelection = hasSelection;
            _selectionContainer.gameObject.SetActive(hasSelection);
            RefreshTaskbarActive();
        }

        private void UpdateSelectionActions() {
            int count = _selectionMan.SelectionCount;
            // With an empty selection, the label keeps its last text, because the section is then
            // hidden by SetHasSelectionVisuals.
            if (count > 0) {
                _selectionDrawer.Header.Label.text = $"Selection ({count})";
            }

            // this loads a dictionary of all the maps objects sorted by DataType
            Dictionary<DataType, IMapObjectIdentifier[]> dataTypeSorted = _selectionMan.SelectedMapObjects.GetDataTypeSorted();

            // Delete / Create drawers for the corresponding DataTypes
            dataTypeSorted.Keys.SyncCollection(_activeOptionsDrawers.Keys,
                (dataType) => {
                    DataTypeOptionsDrawer drawer = _dataTypeOptionsDrawerPool.Get();
                    drawer.gameObject.SetActive(true);
                    _activeOptionsDrawers.Add(dataType, drawer);
                },
                (dataType) => {
                    DataTypeOptionsDrawer drawer = _activeOptionsDrawers[dataType];
                    _activeOptionsDrawers.Remove(dataType);
                    _dataTypeOptionsDrawerPool.Return(drawer);
                    // Removing all listeners and then adding RefreshHeight back leaves the pooled
                    // drawer with exactly the one subscription it had when it was created.
                    drawer.IsExpanded.RemoveAllListeners();
                    drawer.CloseDrawer();
                    drawer.IsExpanded.OnValueChanged += _selectionDrawer.RefreshHeight;
                });

            // refresh all drawers with the Data List
            foreach (KeyValuePair<DataType, DataTypeOptionsDrawer> keyValuePair in _activeOptionsDrawers) {
                // Every remaining drawer is re-initialised on each change, because its DataType
                // may have gained or lost objects; after the sync, every key exists in
                // dataTypeSorted.
                keyValuePair.Value.Init(keyValuePair.Key, dataTypeSorted[keyValuePair.Key].Cast<MapObject>());
            }

            // if there is only one drawer, directly open it
            if (_activeOptionsDrawers.Count == 1) {
                // With a single DataType there is nothing to choose between, so its drawer opens
                // straight away.
                _activeOptionsDrawers.First().Value.OpenDrawer();
            }

            // hide button if maps to export is empty
            bool hasPortfolioDataInSelection = dataTypeSorted.Keys.HasAny(d => ProductionProfileImportUi.SupportedDataTypes.Contains(d));
            // The parent object is hidden, so the button's whole slot disappears along with it.
            _openProductionProfilesButton.transform.parent.gameObject.SetActive(hasPortfolioDataInSelection);

        }

        private bool _hasCustomVisibility;

        /// <summary>
        /// Shows/Hides the Custom Visibility box based on whether custom visibility is ue
        /// </summary>
        private void SetHasCustomVisibilityVisuals(bool hasCustomVisibility) {
            _hasCustomVisibility = hasCustomVisibility;
            _customVisibilityContainer.gameObject.SetActive(hasCustomVisibility);
            RefreshTaskbarActive();
        }

        /// <summary>
        /// Call in the <see cref="RadioButtonGroup.OnValueChanged"/> event of the visibility radio buttons
        /// </summary>
        private void OnVisibilityRadioButtonsValueChanged(int index) {
            // Skips the call when the manager already holds this mode, for example when the radio
            // value was changed only to mirror it.
            if ((int)_selectionMan.VisibilityButtonVal.Value != index) {
                _selectionMan.SetSelectionVisibility((TagVisibilityControlType)index);
            }
        }

        private bool _hasActiveFilters;

        private void SetFilterAppliedVisuals() {
            List<ActiveFilterInfo> filters = FilterManager.Instance.GetActiveFilterInfo();
            // With no active filters the section is hidden, and its tooltip is left unchanged
            // because it cannot be seen.
            _hasActiveFilters = filters.Count > 0;
            _activeFilterIndicatorContainer.gameObject.SetActive(_hasActiveFilters);
            if (_hasActiveFilters) {
                string info = "Active filters:\n";
                foreach (ActiveFilterInfo filter in filters) {
                    // Each filter adds one indented line; for example, a filter named Roads with
                    // 12 results adds "  - Roads (12)".
                    info += $"  - {filter.Name} ({filter.ResultCount})\n";
                }

                _filterInfo.rectTransform.SetTooltip(
                    TooltipState.PointToRectTransform(info, _filterInfo.rectTransform, Core.Util.Alignment.Right));
            }

            RefreshTaskbarActive();
        }

        private void ResetAllFilters() {
            FilterManager.Instance.ResetAllFilters();
        }
    }
}
