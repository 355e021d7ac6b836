/*
 * Drives one collapsible section of the color data modal for a single data attribute. It fills a
 * drawer with that attribute's custom color mappings plus a Default preset, and its behaviour
 * depends on the modal's current state. Init must run first: it wires the drawer-expansion,
 * drag-reorder and item-added events, and OnDrawerExpanded, NewSubOptionAdded and SubOptionDragged
 * then do the state-specific work. In mapping-layers mode, toggling, reordering or deleting a sub
 * option writes active state and order through the ColorManager singleton and rebuilds the modal's
 * library color grid. A static field records which section drawer, across all instances, is
 * highlighted.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Models.Colors;
using Dorvorio.Models.Permissions;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using RGB = Dorvorio.Shared.Models.Internal.Colors.RGB;

#endregion

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorScheme
{
    public class ColorSectionOptionDrawer : MonoBehaviour
    {
        [SerializeField] private UI.Components.SubDrawerRect _drawer;
        [SerializeField] private SubOptionLayout _subOptionLayout;
        [SerializeField] private TMP_Text _colorSectionHeader;
        [SerializeField] private Button _selectButton;
        /// <summary>
        /// Display order of the section's mappings as handed to the rearrangable list; it is
        /// rebuilt by InitializeLayoutItems and holds the reverse of the saved user order, with
        /// Default last.
        /// </summary>
        private List<ColorMapping> _layoutItemOrder = new List<ColorMapping>();

        public TMP_InputField _subOptionInputField;
        public Button _addNewSubOption;
        public string _label;
        /// <summary>
        /// Merged colors of every active mapping in this section, keyed by mapped value name;
        /// RefreshLibraryColorGrid rebuilds it and turns it into the grid entries.
        /// </summary>
        private readonly Dictionary<string, RGB> _activeColorMap = new Dictionary<string, RGB>();
        private RearrangableList<ColorMapping> _subOptionColorMapping;
        private ColorDataModal _colorModal;
        /// <summary>
        /// Raised when a sub option is clicked in attribute-mapping mode; OnDrawerExpanded routes
        /// each sub option's click event here.
        /// </summary>
        public Action<ColorMapping> OnSubOptionButtonClicked;
        private ColorSectionSubOption _activeSubOption;
        /// <summary>
        /// Static, so it is shared by every section drawer: at most one drawer carries the active
        /// highlight, and the next activation first clears the previous one.
        /// </summary>
        private static ColorSectionOptionDrawer _activeColorSectionDrawer;
        private bool _isDrawerOpen;
        /// <summary>
        /// False while InitializeLayoutItems rebuilds the list; toggle and drag handlers check it
        /// so that callbacks arriving before the rebuild finishes do not write settings.
        /// </summary>
        private bool _layoutInitialized;

        /// <summary>
        /// Resets the drawer for a section and wires its events; calling it again is expected,
        /// because Clear unsubscribes the expansion handler and empties the layout first.
        /// </summary>
        public void Init(string sectionName)
        {
            // Clear must run before the new subscription below, or a re-initialised drawer would
            // call OnDrawerExpanded once per Init.
            Clear();
            _label = sectionName;
            _drawer.Init(sectionName);
            _isDrawerOpen = false;
            _colorModal = UiManager.Instance.Modals.GetModal<ColorDataModal>();
            _subOptionColorMapping = new RearrangableList<ColorMapping>();
            _drawer.IsExpanded.OnValueChanged += OnDrawerExpanded;

            _subOptionLayout.OnRearrangableListRefresh += SubOptionDragged;
            _subOptionLayout.OnItemAdded += NewSubOptionAdded;

            _addNewSubOption.transform.parent.gameObject.SetActive(false); // enable in OnDrawerExpanded AttrMap
            
            // Only attribute-mapping and mapping-layers modes need setup here; in any other state
            // the drawer is left empty until it is expanded.
            switch (Singleton<ColorManager>.Instance.ColorDataModalState)
            {
                case ColorDataModalState.AttributeMapping:
                    // The layout is filled only when it is still empty, so an Init on an already
                    // populated drawer keeps its current items.
                    if (!_subOptionLayout.LayoutUiItems.Any())
                        InitializeLayoutItems(); // Initialize on first drawer init
                    break;
                case ColorDataModalState.MappingLayers:
                    // In mapping-layers mode the drawer starts unhighlighted, records its closed
                    // state in the shared services, and is selected through its own button instead
                    // of the header.
                    ResetActiveIndicator(this);
                    Singleton<ColorDataModalServices>.Instance.ColorSectionOptionDrawerOpenState[
                        sectionName] = _isDrawerOpen;
                    _selectButton.gameObject.SetActive(true);
                    _selectButton.onClick.AddListener(SelectColorSectionDrawerButton);
                    // disable section header
                    _colorSectionHeader.gameObject.SetActive(false);
                    break;
            }

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            _drawer.SetTheme(style);

            _colorSectionHeader.StyleText(TextType.Regular);

            _subOptionLayout.SetTheme(style);

            _addNewSubOption.StyleButton(style, SelectableStyle.ListItem, true);
            _subOptionInputField.StyleInputField(style);
            // After the input field is styled, its background image alpha is forced back to 1, so
            // the field stays fully opaque whatever the style set.
            var imageAlpha =
                _subOptionInputField.GetComponent<Image>().color.Alpha(1);
            _subOptionInputField.GetComponent<Image>().color = imageAlpha;
            _selectButton.StyleButton(style);
        }

        /// <summary>
        /// Handles a drag-reorder in the sub option list: it persists the new order, rebuilds the
        /// grid around the dragged mapping and notifies listeners of that attribute's layer change.
        /// </summary>
        private void SubOptionDragged()
        {
            // Reordering only affects layer priority in mapping-layers mode; other modes ignore
            // the event.
            if (Singleton<ColorManager>.Instance.ColorDataModalState !=
                ColorDataModalState.MappingLayers)
                return;

            if (!_layoutInitialized)
                return;

            // The list refresh event does not say which item moved, so the dragged item is found
            // by asking each layout item.
            var draggedSubOption = _subOptionLayout.LayoutUiItems
                .FirstOrDefault(item => item.GetDraggedSubOption());

            // Exit if no dragged item was found
            if (draggedSubOption == null)
                return;

            if (!_layoutInitialized)
                return;

            //Apply newChanges
            RearrangeColorMappingUserSettings();
            RefreshLibraryColorGrid(draggedSubOption.ColorMap);

            Singleton<ColorManager>.Instance.OnMappingLayerUpdated?.Invoke(draggedSubOption.ColorMap
                .DataAttributeName);
        }

        /// <summary>
        /// Replaces this section's saved per-mapping toggle states with the current on-screen
        /// order. The layout list is reversed first, so keys are inserted in the opposite order to
        /// the display; InitializeLayoutItems later sorts by key order and reverses again, which
        /// brings back the same display order.
        /// </summary>
        private void RearrangeColorMappingUserSettings()
        {
            var sectionSetting = Singleton<ColorManager>.Instance.GetSectionLocalSetting(_label);
            var sectionSettingIndex =
                Singleton<ColorManager>.Instance.ColorMappingLocalSetting.IndexOf(sectionSetting);

            var layoutOrderRevert = new List<ColorMapping>(_subOptionLayout.GetRearrangableList());
            layoutOrderRevert.Reverse();
            var newSectionSetting = new ColorMappingLocalSettings(_label, new Dictionary<Guid, bool>());

            foreach (var colorMapping in layoutOrderRevert)
            {
                // Only mappings that still have a layout item are saved, each with its current
                // toggle value; the ContainsKey check stops a duplicate ContentId from throwing on
                // Add.
                var item = _subOptionLayout.LayoutUiItems.FirstOrDefault(item =>
                    item.ColorMap.ContentId.Equals(colorMapping.ContentId));
                if (item != null)
                {
                    if (!newSectionSetting.ColorSectionLocalUserSetting.ContainsKey(colorMapping.ContentId))
                    {
                        newSectionSetting.ColorSectionLocalUserSetting.Add(colorMapping.ContentId, item.GetToggleValue());
                    }
                }
            }

            // An empty result leaves the old setting untouched, so an empty list never wipes a
            // saved order.
            if (!newSectionSetting.ColorSectionLocalUserSetting.Any()) return;

            // this should not be -1
            if (sectionSettingIndex < 0) return;
            // The old entry is removed and the new one appended, so this section's setting moves
            // to the end of the shared list before it is saved under its section name.
            Singleton<ColorManager>.Instance
                .ColorMappingLocalSetting.RemoveAt(sectionSettingIndex);

            Singleton<ColorManager>.Instance.ColorMappingLocalSetting.Add(newSectionSetting);

            Singleton<ColorManager>.Instance.AddUpdateColorMappingUserSetting(sectionSetting.SectionName);
        }

        public void SetDrawerOpen(bool IsOpen)
        {
            _drawer.SetOpen(IsOpen);
        }

        /// <summary>
        /// Rebuilds the sub option list from the ColorManager presets, the custom mappings and the
        /// saved order. Example: custom maps A, B, C with saved keys [C, A] sort to C, A, B, since
        /// B has no saved position and gets int.MaxValue; reversing gives B, A, C; Default is then
        /// appended, giving B, A, C, Default.
        /// </summary>
        private void InitializeLayoutItems()
        {
            // Cleared first so that toggle callbacks raised while the layout is repopulated are
            // ignored until Init below has finished.
            _layoutInitialized = false;
            ClearSubOptionLayout();
            Singleton<ColorDataModalServices>.Instance.ColorSectionOptionDrawerOpenState[
                _label] = _isDrawerOpen;

            // Add Default Item
            var defaultColorMap = Singleton<ColorManager>.Instance.PresetColorMappings
                .Where(x => string.Equals(x.DataAttributeName, _drawer.Label.text,
                    StringComparison.OrdinalIgnoreCase))
                .ToList()
                .FirstOrDefault(colorMap => colorMap.Name == "Default");

            // Add Custom Color Mappings
            var colorMaps = Singleton<ColorDataModalServices>.Instance.CustomColorMappings
                .Where(x => string.Equals(x.DataAttributeName, _drawer.Label.text,
                    StringComparison.OrdinalIgnoreCase)).ToList();

            // Add User Arragement Setting 
            var settingItem = Singleton<ColorManager>.Instance.ColorMappingLocalSetting.FirstOrDefault(
                x => string.Equals(x.SectionName, _drawer.Label.text,
                    StringComparison.OrdinalIgnoreCase));

            // Attribute matching here is case-insensitive and uses the drawer label text, not
            // _label.
            _layoutItemOrder.Clear();

            if (settingItem != null)
            {
                var userSettingOrder = settingItem.ColorSectionLocalUserSetting.Keys.ToList();
                var sortedCustomOptions = colorMaps.OrderBy(map =>
                {
                    var index = userSettingOrder.IndexOf(map.ContentId);
                    return index < 0 ? int.MaxValue : index;
                }).ToList();

                _layoutItemOrder.AddRange(sortedCustomOptions);
            }
            else
            {
                _layoutItemOrder.AddRange(colorMaps);
            }

            // The reverse keeps the saved first entry at the end of this list, matching the
            // reversal in RearrangeColorMappingUserSettings and GetAllActiveDrawerColor.
            _layoutItemOrder.Reverse();

            // Default is added only when a preset named Default exists for this attribute, and
            // always ends up after the custom mappings.
            if (defaultColorMap != null)
                if (!_layoutItemOrder.Contains(defaultColorMap))
                    _layoutItemOrder.Add(defaultColorMap);

            if (_layoutItemOrder.Any())
            {
                _subOptionColorMapping = new RearrangableList<ColorMapping>(_layoutItemOrder);
                _subOptionLayout.Init(_subOptionColorMapping);
                _layoutInitialized = true;

                // get color mapping permissions
                var hasPermissionToAttr = false;
                // In attribute-mapping mode the drawer stays loading until permissions arrive; if
                // no item reports a mapping permission, loading ends at once and the toggle button
                // is enabled.
                if (Singleton<ColorManager>.Instance.ColorDataModalState ==
                    ColorDataModalState.AttributeMapping)
                {
                    foreach (var item in _subOptionLayout.LayoutUiItems)
                    {
                        hasPermissionToAttr |= item.CheckPermissionForMappingAttribute();
                        // The Default item is not subscribed for permission callbacks.
                        if (item.ColorMap.Name != "Default")
                            item.ColorMap.PermissionLoader.OnGotPermissions += OnSubOptionPermissionsLoaded;
                    }

                    if (!hasPermissionToAttr)
                    {
                        _drawer.SetIsLoading(false);
                        _drawer.SetToggleButtonInteraction(true);
                    }
                }
            }
            else
            {
                ClearSubOptionLayout();
            }
        }

        /// <summary>
        /// Ends the drawer's loading state once enough sub options have loaded permissions, then
        /// unsubscribes this handler from every item. One item may still be unloaded: with 4 items
        /// it returns while fewer than 3 have loaded.
        /// </summary>
        private void OnSubOptionPermissionsLoaded(IContentPermissions permission)
        {
            var countLoaded = _subOptionLayout.LayoutUiItems.Count(item =>
                item.ColorMap.PermissionLoader?.HasPermissionsLoaded ?? false);

            var colorMappingItems = _subOptionLayout.LayoutUiItems.Count();
            if (countLoaded < (colorMappingItems - 1)) return; // skip if not all loaded
            _drawer.SetIsLoading(false);
            _drawer.SetToggleButtonInteraction(true);

            foreach (var item in _subOptionLayout.LayoutUiItems)
            {
                if (item.ColorMap.PermissionLoader != null)
                {
                    item.ColorMap.PermissionLoader.OnGotPermissions -= OnSubOptionPermissionsLoaded;
                }
            }
        }

        public void SetDrawerLoading(bool isLoading)
        {
            _drawer.SetIsLoading(isLoading);
        }

        /// <summary>
        /// Select-button handler for mapping-layers mode: it fills the list if it is still empty,
        /// moves the static highlight to this drawer, hides the stack-view toggle and shows the
        /// grid for the first toggled-on sub option, or clears the grid if none is on.
        /// </summary>
        private void SelectColorSectionDrawerButton()
        {
            if (Singleton<ColorManager>.Instance.ColorDataModalState ==
                ColorDataModalState.MappingLayers)
            {
                if (!_subOptionLayout.LayoutUiItems
                        .Any()) // if list is empty on library switch
                    InitializeLayoutItems();

                // Deactivation runs before activation so that the previously highlighted drawer,
                // which may be another instance, loses its indicator before this one takes it.
                DeactivateColorSectionDrawer();
                ActivateColorSectionDrawer();
                DisableActiveSubOption();

                _colorModal._content._toggleStackView.isOn = false;
                _colorModal._content._toggleStackView.gameObject.SetActive(false);

                var subOption = _subOptionLayout.LayoutUiItems.FirstOrDefault(option => option.GetToggleValue());
                RefreshLibraryColorGrid(subOption != null ? subOption.ColorMap : null);
            }
        }

        public void DeactivateColorSectionDrawer()
        {
            if (_activeColorSectionDrawer != null)
            {
                ResetActiveIndicator(_activeColorSectionDrawer);
                _activeColorSectionDrawer = null;
            }
        }

        /// <summary>
        /// Hides the highlight by making the first child's image transparent and sets the label
        /// back to white; it works on whichever drawer is passed in, not only this one.
        /// </summary>
        private void ResetActiveIndicator(ColorSectionOptionDrawer drawerToResetIndicator)
        {
            drawerToResetIndicator.transform.GetChild(0).GetComponent<Image>().color =
                ApplicationSettings.Theme.UiStyle.UiActivePrimary.Alpha(0);
            drawerToResetIndicator._drawer.Label.color = Color.white;
        }

        /// <summary>
        /// Makes this drawer the single active drawer, showing its first child image at full alpha
        /// and drawing the label in the style's dark color.
        /// </summary>
        private void ActivateColorSectionDrawer()
        {
            _activeColorSectionDrawer = this;
            if (_activeColorSectionDrawer != null)
            {
                _activeColorSectionDrawer.transform.GetChild(0).GetComponent<Image>().color =
                    ApplicationSettings.Theme.UiStyle.UiActivePrimary.Alpha(1);
                _activeColorSectionDrawer._drawer.Label.color =
                    ApplicationSettings.Theme.UiStyle.UiDark;
            }
        }

        public ColorSectionOptionDrawer GetActiveColorSectionDrawer()
        {
            return _activeColorSectionDrawer;
        }

        /// <summary>
        /// Runs on each change of the drawer's expanded state and saves that state in the shared
        /// services under the section label. Collapsing undoes the state-specific view; expanding
        /// rebuilds the list for mapping-layers mode or prepares the admin-only edit view for
        /// attribute-mapping mode.
        /// </summary>
        private void OnDrawerExpanded()
        {
            _isDrawerOpen = _drawer.IsExpanded.Value;
            Singleton<ColorDataModalServices>.Instance.ColorSectionOptionDrawerOpenState[
                _label] = _isDrawerOpen;

            // collapse drawer
            if (!_isDrawerOpen)
            {
                // An empty drawer has nothing to undo on collapse.
                if (!_subOptionLayout.LayoutUiItems.Any()) return;
                _colorModal._content._toggleStackView.gameObject.SetActive(false);
                switch (Singleton<ColorManager>.Instance.ColorDataModalState)
                {
                    case ColorDataModalState.AttributeMapping:
                        var parentTransform = GetComponent<RectTransform>();
                        // for some reason setting the height in the Drawer layout is impossible at this point
                        parentTransform.anchoredPosition =
                            new Vector2(parentTransform.anchoredPosition.x, 0);
                        break;
                    case ColorDataModalState.MappingLayers:
                        DisableActiveSubOption();
                        // Collapsing in mapping-layers mode deselects the active sub option and
                        // blanks the library header; the grid itself is not cleared here.
                        _colorModal._content._libraryLayoutHeader.text = "";
                        break;
                }

                return;
            }

            switch (Singleton<ColorManager>.Instance.ColorDataModalState)
            {
                case ColorDataModalState.MappingLayers:
                    // Expanding in mapping-layers mode always rebuilds the list, so changes made
                    // elsewhere appear, then sizes the drawer to the item count and shows each
                    // item's buttons.
                    InitializeLayoutItems();
                    RefreshDrawerLayout(_subOptionLayout == null ? 0 : _subOptionLayout.LayoutUiItems.Count());
                    foreach (var subOption in _subOptionLayout.LayoutUiItems)
                    {
                        subOption.SetButtonsVisibility(true);
                    }

                    _addNewSubOption.transform.parent.gameObject.SetActive(false);
                    break;
                case ColorDataModalState.AttributeMapping:
                {
                    // Activate Input handler
                    if (_isDrawerOpen)
                        InputHandler.Instance.SetClickOutside(_drawer.Close, _drawer.RectTr());

                    var userCustomColorCount = 0;

                    //Update each sub option info
                    foreach (var subOption in _subOptionLayout.LayoutUiItems)
                    {
                        //Set Sub Option Name
                        var colorMapping = Singleton<ColorDataModalServices>.Instance.EditMapSectionMapping
                            .FirstOrDefault(item => item.ContentId.Equals(subOption.ColorMap.ContentId));
                        if (colorMapping != null)
                        {
                            subOption.UpdateSubOptionLabel(colorMapping.Name);
                        }

                        subOption.SetButtonsVisibility(false);
                        // disable sub option if user is not admin
                        var permissionHandler = subOption.ColorMap.PermissionLoader;
                        // Only sub options whose loaded permissions mark the user as admin stay
                        // visible; the count of visible ones sets the drawer height. An item with
                        // no loader or no loaded permissions is hidden.
                        if (permissionHandler != null && permissionHandler.Permissions != null)
                        {
                            subOption.gameObject.SetActive(
                                subOption.ColorMap.PermissionLoader.Permissions.IsAdmin);
                            if (subOption.ColorMap.PermissionLoader.Permissions.IsAdmin)
                                userCustomColorCount++;
                        }
                        else
                        {
                            subOption.gameObject.SetActive(false);
                        }

                        // The handler is removed before it is added, so each sub-option holds it once.
                        subOption.OnSubOptionClicked -= InvokeSubOptionButtonClicked;
                        subOption.OnSubOptionClicked += InvokeSubOptionButtonClicked;
                    }

                    // delete temporarily edited data
                    Singleton<ColorDataModalServices>.Instance.EditMapSectionMapping.Clear();
                    _addNewSubOption.transform.parent.gameObject.SetActive(true);
                    RefreshAttrMapDrawerSizeDelta(userCustomColorCount);
                    break;
                }
                case ColorDataModalState.ViewingLibrary:
                    break;
                default:
                    // Any state outside the three handled ones is treated as invalid.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void InvokeSubOptionButtonClicked(ColorMapping mapping)
        {
            OnSubOptionButtonClicked?.Invoke(mapping);
        }

        /// <summary>
        /// Deactivation is delegated to the first layout item; when the layout is null or empty
        /// nothing happens.
        /// </summary>
        private void DisableActiveSubOption()
        {
            if (_subOptionLayout != null && _subOptionLayout.LayoutUiItems.Any())
                _subOptionLayout.LayoutUiItems.FirstOrDefault().DeactivateSubOption();
        }

        /// <summary>
        /// The active sub option is read through the first layout item; null comes back when there
        /// are no items.
        /// </summary>
        public ColorSectionSubOption GetActiveSubOption()
        {
            if (_subOptionLayout != null && _subOptionLayout.LayoutUiItems.Any())
                return _subOptionLayout.LayoutUiItems.First().GetActiveSubOption();
            return null;
        }

        /// <summary>
        /// Deactivates the currently active sub option only when it belongs to a different
        /// attribute than this section's label, compared case-insensitively.
        /// </summary>
        private void ResetActiveSubOption()
        {
            var subOption = _subOptionLayout.LayoutUiItems.FirstOrDefault().GetActiveSubOption();
            if (subOption != null && !string.Equals(subOption.ColorMap.DataAttributeName, _label,
                    StringComparison.OrdinalIgnoreCase))
            {
                subOption.DeactivateSubOption();
            }
        }

        /// <summary>
        /// Sizes the mapping-layers drawer at 26 units per item plus 3 padding on each side, and
        /// never below 56. Example: 3 items give 78 + 6 = 84; 1 item gives 32, which is raised to
        /// 56.
        /// </summary>
        private void RefreshDrawerLayout(int itemCount)
        {
            var sizeY = 26;
            var padding = 3;
            var heightToAdd = (itemCount * sizeY) + (padding * 2);
            // The width is taken from the ScrollRect under the layout's second child;
            // attribute-mapping mode uses a fixed width of 100.
            var neededDrawerSize = new Vector2(
                _drawer.Layout.transform.GetChild(1).GetComponent<ScrollRect>().RectTr().sizeDelta.x, heightToAdd);
            if (Singleton<ColorManager>.Instance.ColorDataModalState ==
                ColorDataModalState.AttributeMapping) neededDrawerSize.x = 100f;

            if (neededDrawerSize.y < 56)
            {
                neededDrawerSize.y = 56;
                _drawer.Layout.RectTr().sizeDelta = neededDrawerSize;
                neededDrawerSize.y -= 24;
                _drawer.Layout.transform.GetChild(1).GetComponent<ScrollRect>().RectTr().sizeDelta =
                    neededDrawerSize;
            }

            _drawer.Layout.RectTr().sizeDelta = neededDrawerSize;
            _drawer.Layout.transform.GetChild(1).GetComponent<ScrollRect>().RectTr().sizeDelta = neededDrawerSize;

            // The parent layout is rebuilt at once so sibling drawers move to match the new height
            // in the same frame.
            var contentRect = (RectTransform)_drawer.Layout.transform.parent;
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentRect);
        }

        /// <summary>
        /// Sizes the attribute-mapping drawer at 28 units per visible item plus one extra row,
        /// capped at 200. Example: 3 items give content 84 and height 112; 7 items give 224, so
        /// height becomes 200 and content 200 - 24 = 176.
        /// </summary>
        private void RefreshAttrMapDrawerSizeDelta(int itemCount)
        {
            // Get RectTransform of the drawer
            var drawerRect = _drawer.Layout;
            if (drawerRect != null)
            {
                var vertical = GetComponent<VerticalLayoutGroup>();

                var parentRect = GetComponent<RectTransform>();
                parentRect.anchoredPosition = new Vector2(parentRect.anchoredPosition.x,
                    _colorSectionHeader.GetComponent<RectTransform>().rect.height);

                // Content Rect - Viewport
                var contentRect = drawerRect.transform.GetChild(1).GetComponent<RectTransform>();

                var itemSize = 28f;
                var maxHeight = 200f; // Max height constraint

                // Calculate the height needed based on the number of items
                var contentHeight = itemCount * itemSize;
                var height = contentHeight + itemSize;

                // Clamp the height to the maximum allowed height
                if (height > maxHeight)
                {
                    itemSize = 24f;
                    contentHeight = maxHeight - itemSize;
                    height = maxHeight;
                }

                // Set the calculated height
                vertical.reverseArrangement = true;
                parentRect.anchoredPosition = new Vector2(parentRect.anchoredPosition.x, height);
                drawerRect.sizeDelta = new Vector2(parentRect.sizeDelta.x, height);
                contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, contentHeight);
                // With no visible items the viewport object is hidden, leaving only the header row
                // and the add button.
                drawerRect.transform.GetChild(1).gameObject.SetActive(itemCount != 0);
            }
        }

        /// <summary>
        /// Wires each sub option as the layout creates it. In mapping-layers mode it sets the
        /// toggle, click, delete and edit handlers and restores the saved toggle state; in
        /// attribute-mapping mode only the toggle is hidden.
        /// </summary>
        private void NewSubOptionAdded(ColorMapping arg1, ColorSectionSubOption subOption)
        {
            if (Singleton<ColorManager>.Instance.ColorDataModalState ==
                ColorDataModalState.MappingLayers)
            {
                // The handlers below are assigned, not added, after clearing them, so an item that
                // is added again keeps only this drawer's handlers.
                SubOptionUnSubscribe(subOption);

                subOption.OnSubOptionToggleSelected = (isSelected, subOptionMapping) =>
                {
                    // Turning a mapping on saves it as active, refreshes the grid around it and
                    // notifies listeners of the attribute's layer change.
                    if (isSelected)
                    {
                        if (_layoutInitialized)
                        {
                            Singleton<ColorManager>.Instance
                                .AddUpdateColorMappingSetting(subOptionMapping.DataAttributeName,
                                    subOptionMapping.ContentId, true);
                            Singleton<ColorManager>.Instance
                                .AddUpdateColorMappingUserSetting(subOptionMapping.DataAttributeName);
                            RefreshLibraryColorGrid(subOption.ColorMap);

                            Singleton<ColorManager>.Instance
                                .OnMappingLayerUpdated
                                ?.Invoke(subOption.ColorMap.DataAttributeName);
                        }
                    }
                    else
                    {
                        // Turning a mapping off removes its colors from the merged map, saves it
                        // as inactive, and rebuilds the grid from the first mapping still on, or
                        // clears the grid if none is.
                        if (_layoutInitialized)
                        {
                            RemoveSelectedActiveMap(subOptionMapping);

                            var selectedSubOption = _subOptionLayout.LayoutUiItems
                                .FirstOrDefault(item => item.GetToggleValue());
                            if (selectedSubOption != null)
                                RefreshLibraryColorGrid(selectedSubOption.ColorMap);
                            else
                                RefreshLibraryColorGrid(null);

                            Singleton<ColorManager>.Instance
                                .OnMappingLayerUpdated
                                ?.Invoke(subOption.ColorMap.DataAttributeName);
                        }
                    }
                };

                // A click shows only that mapping's own colors instead of the merged layers.
                subOption.OnSubOptionClicked = GenerateSingleMappingColorGrid;
                subOption.SetToggleValueOn(Singleton<ColorManager>.Instance
                    .GetColorMappingActiveState(subOption.ColorMap.DataAttributeName, subOption.ColorMap.ContentId));

                subOption.OnDeleteButton += DeleteSubOptions;
                subOption.OnEditSubOptionClicked += _colorModal.EditColorMapping;
            }

            subOption.SetToggleVisibleState(Singleton<ColorManager>.Instance
                                                .ColorDataModalState !=
                                            ColorDataModalState.AttributeMapping);
        }

        private void SubOptionUnSubscribe(ColorSectionSubOption subOption)
        {
            subOption.OnSubOptionToggleSelected = null;
            subOption.OnEditSubOptionClicked = null;
            subOption.OnDeleteButton = null;
        }

        /// <summary>
        /// Deletes a mapping through the modal, removes it from the rearrangable list, and then
        /// either rebuilds the grid and resizes the drawer or clears the grid when nothing remains.
        /// </summary>
        private void DeleteSubOptions(ColorSectionSubOption deleteSubOption)
        {
            // The attribute name is read before deletion so it can still be sent to listeners
            // afterwards.
            var attribute = deleteSubOption.ColorMap.DataAttributeName;
            _colorModal.DeleteColorMapping(deleteSubOption.ColorMap);

            _subOptionLayout.GetRearrangableList().Remove(deleteSubOption.ColorMap);
            if (_subOptionLayout.LayoutUiItems.Any())
            {
                var selectedSubOption = _subOptionLayout.LayoutUiItems.FirstOrDefault(item => item.GetToggleValue());
                if (selectedSubOption != null)
                    RefreshLibraryColorGrid(selectedSubOption.ColorMap);
                else
                    RefreshLibraryColorGrid(null);
                RefreshDrawerLayout(_subOptionLayout.LayoutUiItems.Count());
            }
            else
            {
                RefreshLibraryColorGrid(null);
            }

            Singleton<ColorManager>.Instance.OnMappingLayerUpdated?.Invoke(attribute);
        }

        /// <summary>
        /// Takes a mapping out of the merged active colors, matching its keys case-insensitively,
        /// and saves it as inactive for its attribute and ContentId.
        /// </summary>
        private void RemoveSelectedActiveMap(ColorMapping colorMapping)
        {
            if (_activeColorMap.Any())
                foreach (var o in colorMapping.MappedValues)
                    if (_activeColorMap.Keys.Contains(o.Key, StringComparer.OrdinalIgnoreCase))
                        _activeColorMap.Remove(o.Key);
            Singleton<ColorManager>.Instance
                .AddUpdateColorMappingSetting(colorMapping.DataAttributeName,
                    colorMapping.ContentId,
                    false);
            Singleton<ColorManager>.Instance
                .AddUpdateColorMappingUserSetting(colorMapping.DataAttributeName);
        }

        /// <summary>
        /// Passing null clears both the grid and the merged color map. Otherwise the header shows
        /// the attribute name and the grid is rebuilt from the merged colors of every active
        /// mapping in this section, sorted by name and all shown as not selected.
        /// </summary>
        public void RefreshLibraryColorGrid(ColorMapping selectedOptionColorMap)
        {
            if (selectedOptionColorMap == null)
            {
                _colorModal._content._libraryColorGridLayout.Clear();
                _activeColorMap.Clear();
                return;
            }

            var mapping = selectedOptionColorMap;
            _colorModal._content._libraryLayoutHeader.text =
                mapping.DataAttributeName;
            _colorModal._content._libraryColorGridLayout.Clear();

            GetAllActiveDrawerColor();
            var namedColors = GetNamedColorList().OrderBy(x => x.Name).ToList();

            var active = new bool[namedColors.Count];
            for (var i = 0; i < active.Length; i++)
            {
                active[i] = false;
            }

            _colorModal._content._libraryColorGridLayout.InitLayout(namedColors, active.ToList());
        }

        /// <summary>
        /// Rebuilds the merged color map from the section's active mappings. The list is walked in
        /// reverse with overriding on, so where two active mappings share a key, the one nearer the
        /// front of the rearrangable list sets the final color.
        /// </summary>
        private void GetAllActiveDrawerColor()
        {
            var layoutItems = _subOptionLayout.GetRearrangableList().ToList();
            layoutItems.Reverse();

            _activeColorMap.Clear();
            foreach (var colorMap in layoutItems)
            {
                if (!Singleton<ColorManager>.Instance.GetColorMappingActiveState(
                        Singleton<ColorManager>.Instance
                            .ColorAttributeName(colorMap.DataAttributeName), colorMap.ContentId)) continue;
                AddToActiveColorMap(colorMap, true);
            }
        }

        /// <summary>
        /// A ColorFromColorPicker value carries its own color, and a missing one becomes the
        /// default RGB; any other value is resolved through ColorManager by its ContentId. With
        /// isOverride false an existing key keeps its first color.
        /// </summary>
        private void AddToActiveColorMap(ColorMapping colorMap, bool isOverride)
        {
            foreach (var layer in colorMap.MappedValues)
            {
                var color = layer.Value.GetType() == typeof(ColorFromColorPicker)
                    ? layer.Value.Color.GetValueOrDefault()
                    : Singleton<ColorManager>.Instance.GetSectionElementColorFromId(layer.Value.ContentId);
                if (!_activeColorMap.Keys.Contains(
                        layer.Key, StringComparer.OrdinalIgnoreCase))
                {
                    _activeColorMap.Add(layer.Key, color);
                }
                else
                {
                    if (isOverride)
                        _activeColorMap[layer.Key] = color;
                }
            }
        }

        private List<NamedColor> GetNamedColorList()
        {
            var namedColors = new List<NamedColor>();

            foreach (var layer in _activeColorMap)
            {
                var name = layer.Key;
                RGB color = layer.Value;
                namedColors.Add(new NamedColor(name, color.ToUnityColor()));
            }

            return namedColors;
        }

        /// <summary>
        /// Shows the colors of one mapping only: the stack-view toggle is shown but off, this
        /// drawer takes the highlight, and the header reads the attribute and mapping name joined
        /// by a colon.
        /// </summary>
        public void GenerateSingleMappingColorGrid(ColorMapping mapping)
        {
            if (mapping == null) return;

            DeactivateColorSectionDrawer();
            _colorModal._content._toggleStackView.isOn = false;
            _colorModal._content._toggleStackView.gameObject.SetActive(true);
            ActivateColorSectionDrawer();
            var colors = new Dictionary<string, RGB>();
            _colorModal._content._libraryLayoutHeader.text =
                mapping.DataAttributeName + ": " + mapping.Name;
            _colorModal._content._libraryColorGridLayout.Clear();

            // Colors are resolved the same way as in AddToActiveColorMap; a repeated key keeps its
            // last color.
            foreach (var layer in mapping.MappedValues)
            {
                RGB color = (layer.Value.GetType() == typeof(ColorFromColorPicker))
                    ? layer.Value.Color.GetValueOrDefault()
                    : Singleton<ColorManager>.Instance.GetSectionElementColorFromId(layer.Value.ContentId);
                colors[layer.Key] = color;
            }

            // A mapping with no values leaves the grid cleared.
            if (!colors.Any()) return;

            //Get each color and create the grid using NamesColor values
            var namedColor = colors
                .Select(keyVal => new NamedColor(keyVal.Key, keyVal.Value.ToUnityColor()))
                .ToList();
            _colorModal._content._libraryColorGridLayout.InitLayout(namedColor, null);
        }

        public SubOptionLayout GetSubOptionLayout()
        {
            return _subOptionLayout;
        }

        /// <summary>
        /// Each item is returned to its pool before the layout drops it, so pooled objects are
        /// reset for reuse.
        /// </summary>
        public void ClearSubOptionLayout()
        {
            foreach (var subOptionLayoutUiItem in _subOptionLayout.LayoutUiItems)
            {
                subOptionLayoutUiItem.OnReturnedToPool();
            }

            _subOptionLayout.Clear();
        }

        /// <summary>
        /// Undoes what Init set up for this drawer: the expansion subscription, merged colors,
        /// layout items and select-button listeners.
        /// </summary>
        private void Clear()
        {
            _drawer.IsExpanded.OnValueChanged -= OnDrawerExpanded;
            _activeColorMap.Clear();
            ClearSubOptionLayout();
            _selectButton.onClick.RemoveAllListeners();
        }
    }
}
