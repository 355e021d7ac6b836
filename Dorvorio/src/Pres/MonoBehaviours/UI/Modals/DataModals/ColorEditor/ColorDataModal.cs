/*
 * Runs a three-tab color editor modal: a library of RGB color sections, an attribute-mapping view
 * and a list of mapping layers. Opening the modal loads mapped colors from the cloud and then
 * color data from cosmos. In the mapping tab, the values of one filter attribute are split into a
 * preset-colored grid and a missing-color grid, and the user recolors them through a shared color
 * picker popup. Unsaved changes collect in _tempColorMappingValues, keyed by lowercase attribute
 * value. Saving either creates _newColorMapping, with the result arriving through
 * OnColorMappingSaved, or edits it in place, with the result arriving through
 * OnColorMappingUpdated. Most methods read and write the shared selection fields:
 * _selectedDataType, _selectedAttributeName, _isOnEditMode, _selectedLegendItems and
 * newColorValForMissAttribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Util;
using Dorvorio.Models.Colors;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorRgbCrud;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorScheme;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.HierarchyView;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.ColorLegends;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Startup;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;


namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    /// <summary>
    /// One instance is reused across opens. Closing resets the grids, the hierarchy, the drawer
    /// states and _attributeLayoutGenerated. It does not reset _selectedDataType or
    /// _selectedAttributeName, so the last chosen attribute is selected again when the modal is
    /// reopened.
    /// </summary>
    public class ColorDataModal : ModalBase
    {
        /// <summary>
        /// Holds every UI widget this modal touches. All layouts, toggles and popups are reached
        /// through it.
        /// </summary>
        public ColorEditorModalContent _content;
    
        /// <summary>
        /// Shown when the modal opens. It is hidden only inside the cosmos-data callback, which
        /// runs only after the cloud fetch reports success.
        /// </summary>
        public UIManagerProgressBarLoop _dataLoadingBar;
        public override string ModalHeader => "Color editor";
        public override Vector2 ModalSize => new Vector2(800, 550);
        /// <summary>
        /// Resolves the singleton on every access instead of caching it.
        /// </summary>
        private ColorManager ColorManager { get { return Singleton<ColorManager>.Instance; } }
        /// <summary>
        /// Created lazily the first time an attribute is selected, then reused for every later
        /// attribute. Methods such as EnableNewColorMapUI and CreateColorMapping dereference it, so
        /// an attribute must have been selected first.
        /// </summary>
        private ColorSectionOptionDrawer _activeColorSectionOptionDrawer;
        /// <summary>
        /// Both lists are rebuilt by GetAttributeWithPresetColor. RefreshPresetColorLayout later
        /// moves single values from the no-preset list to the front of the preset list.
        /// </summary>
        private readonly List<string> _attributeValueWithPresetColor = new List<string>();
        private readonly List<string> _attributeValueWithNoPresetColor = new List<string>();
        private MapObjectSubLayer _selectedAttributeLayer;
        private bool _attributeLayoutGenerated, _dataTypeDropDownPopulated, _isOnEditMode;
        /// <summary>
        /// Replaced with the items of whichever grid was generated last. _selectedLegendItems holds
        /// the items currently targeted by the color picker, and items are matched by label text.
        /// </summary>
        private List<ColorLegendItem> _activeLegendItems = new ();
        private readonly List<ColorLegendItem> _selectedLegendItems = new();
        /// <summary>
        /// An empty string means nothing has been chosen yet. SetAttributeButtonAction fills in a
        /// default only when both fields are empty.
        /// </summary>
        private string _selectedAttributeName = string.Empty, _selectedDataType = string.Empty;
        /// <summary>
        /// Holds the missing-grid values the user picked, keyed by label. Each starts with a gray
        /// placeholder. While this is non-empty, the next color chosen moves these values into the
        /// preset grid.
        /// </summary>
        Dictionary<string, Color> newColorValForMissAttribute = new();
        private EventTrigger _updateRgbButtonTrigger;
        /// <summary>
        /// Raised with the new value of the stack-view toggle.
        /// </summary>
        public Action<bool> OnToggleStackView;
        /// <summary>
        /// The mapping being created or edited. In edit mode this is the same object that was
        /// passed to EditColorMapping, so saving writes into it directly.
        /// </summary>
        private ColorMapping _newColorMapping;
        /// <summary>
        /// Changes not yet saved, keyed by lowercase attribute value. On save they are copied into
        /// a new mapping or merged into the edited one.
        /// </summary>
        private Dictionary<string, IMappedColor> _tempColorMappingValues;

        /// <summary>
        /// Must run before the modal is first opened. Each call adds every listener and event
        /// handler again, so calling it more than once makes each handler run more than once.
        /// </summary>
        public override void Init() 
        {
            _dataTypeDropDownPopulated = false;
            _content._selectAllPresetItemToggle.isOn = false;
            _content._selectAllMissingItemToggle.isOn = false;
            _isOnEditMode = false;
            ClearAttributeLayout();
            _content._toggleStackView.isOn = false;

            // The picker popup is shared from the main canvas popups container. It is initialized
            // here and aligned to the right.
            _content.dataModelColorPickerPopup = UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<DataModelColorPicker>();
            _content.dataModelColorPickerPopup.InitBase();
            _content.dataModelColorPickerPopup.GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.MiddleRight;

            // These events let library changes made elsewhere refresh this modal's library grid
            // and section menu.
            ColorManager.OnColorRgbUpdated += OnColorRgbUpdated;
            ColorManager.OnColorRgbDeleted += OnColorRgbDeleted;
            
            _content._presetColorContainer.gameObject.SetActive(false);
            _content._missingColorContainer.gameObject.SetActive(false);
    
            // Each closure captures its own button. PopulateSideMenu runs before _isOnEditMode is
            // cleared, so the mapping tab still sees the previous edit state on that click. For
            // example, arriving from EditColorMapping in edit mode skips regenerating the grid.
            foreach(var button in _content._tabButton) {
                button.onClick.AddListener(()=> { 
                    SetTabButtonState(button.name);
                    _isOnEditMode = false;
                });
            }
            
            _content.createRgbPopup = UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<CreateRgbPopup>();
            _content.createRgbPopup.InitBase();
            // Both triggers open the RGB creation popup. The plain trigger opens it empty, and the
            // section trigger prefills the library section currently shown.
            _content.createRgbPopup.AddTrigger(_content.createRgbButtonTrigger, SubscribeRgbPopup); 
            _content.createRgbPopup.AddTrigger(_content.createSectionRgbTrigger, CreateSectionRgbPopup);

            SetTheme(ApplicationSettings.Theme.UiStyle);
            _content._createColorSectionButton.onClick.AddListener(OnSaveButtonClicked);
            // Receives the picker's new visibility. When the picker hides (false), the selection
            // is cleared unless Ctrl is held. When it shows (true), nothing happens.
            _content.dataModelColorPickerPopup.WIsVisible.OnChanged += ClearSelectedItems;
            _content.dataModelColorPickerPopup.OnColorSelected += ColorFromColorPicker;
            _content.dataModelColorPickerPopup.OnLibraryColorSelected += ColorFromLibrary;
            _content.dataModelColorPickerPopup.OnRandomButtonClicked += SetSelectedItemRandomColors;
            // Creation results from both CreateColorMapping and CreateNewSectionForMissingColor
            // arrive here.
            ColorDataModalServices.Instance.OnNewColorMappingAdded += OnColorMappingSaved;

            _content._selectAllPresetItemToggle.onValueChanged.AddListener(SelectAllPresetLegendItem);
            _content._selectAllMissingItemToggle.onValueChanged.AddListener(SelectAllMissingLegendItem);
            _content._CreateNewSectionButton.onClick.AddListener(CreateNewSectionForMissingColor);
            _content._toggleStackView.onValueChanged.AddListener(ToggleStackView);
            
            // Clear runs on both open and close: on open it selects the first tab, and on close it
            // tears the layouts down. Only an open continues on to load data.
            IsOpen.OnChanged += (open) =>
            {
                Clear();
                
                if (!open)
                    return;

                _dataLoadingBar.gameObject.SetActive(true);
                
                // The cosmos load starts only after the cloud fetch succeeds. If the cloud fetch
                // fails, the error is logged and the loading bar stays on.
                ColorDataModalServices.Instance.GotMappedColorFromCloud(success =>
                {
                    if (success)
                    {
                        // The loading bar is hidden whether or not the cosmos load succeeded. A
                        // failure is only logged.
                        ColorDataModalServices.Instance.GetCosmosColorData(onSuccess =>
                        {
                            if (!onSuccess)
                                Debug.LogError("Failed to get color data from cosmos");
                            _dataLoadingBar.gameObject.SetActive(false);
                        }, true);
                    }
                    else
                        Debug.LogError("Failed to get mapped color from cloud");
                });
            };
        }
        public override void SetTheme(IUiStyle style) { _content.SetTheme(style); }

        /// <summary>
        /// Chooses tab content by the clicked button's name, and names other than the three cases
        /// change nothing. It also sets ColorManager.ColorDataModalState, which OnColorMappingSaved
        /// reads to decide whether to enter edit mode.
        /// </summary>
        private void PopulateSideMenu(string buttonName)
        {
            switch (buttonName)
            {
                case "Case1TabButton":
                {
                    ColorManager.ColorDataModalState = ColorDataModalState.ViewingLibrary;
                    EnableAttributeLayout(false);
                    _content._mappingLayerMenuScrollRect.gameObject.SetActive(false);
                    _content._colorLibraryMenuScrollRect.gameObject.SetActive(true);
                    _content._toggleStackView.gameObject.SetActive(false);

                    // The menu lists sections in sorted order, but the grid shown first is the
                    // first section in manager order. With no library section, no grid is shown.
                    var colorSection = ColorManager.ColorRgbSections.OrderBy(item => item);
                    // Each menu entry's closure captures its own section name, so clicking an
                    // entry rebuilds the grid for exactly that section.
                    _content._colorLibraryMenuScrollRect.content.GetComponent<OptionsLayout>().InitOptions(colorSection.Select(s => new LabeledAction(s, () =>
                    {
                        GenerateLibraryColorGrid(s);
                    })));
                    GenerateLibraryColorGrid(ColorManager.ColorRgbSections.FirstOrDefault());
                    SetCreateRgbButtonVisibility(false);
                    break;
                }
                case "Case2TabButton":
                {
                    // Attribute-mapping tab: shows the mapping container and clears both
                    // select-all toggles before the grid is refreshed.
                    ColorManager.ColorDataModalState = ColorDataModalState.AttributeMapping;
                    _content._toggleStackView.gameObject.SetActive(false);
                    EnableAttributeMappingLayout(true);
                    _content._selectAllPresetItemToggle.isOn = false;
                    _content._selectAllMissingItemToggle.isOn = false;

                    //set attribute mapping layout
                    if (_attributeLayoutGenerated)
                    {
                        // The layout already exists, so only the mapped-section labels are
                        // refreshed. The grid is rebuilt only outside edit mode, so a mapping
                        // being edited keeps its view. The first visit builds the hierarchy
                        // instead.
                        RefreshHierarchyListItem();
                        //refresh preset item layout

                        if(!_isOnEditMode)
                            GenerateMappingColorGrid(_selectedDataType, _selectedAttributeName);

                    }
                    else
                    {
                        AttributesHierarchyLayout();
                    }
                    break;
                }
                case "Case3TabButton":
                {
                    // Mapping-layers tab: clears the library grid and header, and lists every
                    // color section in the mapping layer grid.
                    ColorManager.ColorDataModalState = ColorDataModalState.MappingLayers;
                    EnableAttributeLayout(false);
                    _content._mappingLayerMenuScrollRect.gameObject.SetActive(true);
                    _content._colorLibraryMenuScrollRect.gameObject.SetActive(false);
                    _content._libraryColorGridLayout.Clear();
                    _content._libraryLayoutHeader.text = "";
                    _content.mappingLayerGridLayout.InitLayout(ColorManager.ColorSections);
                    break;
                }
            }
        }

        private void SetTabButtonState(string buttonName)
        {
            // The indicator is updated before the content so that both reflect the same tab.
            ToggleColorPickerVisibility(buttonName);
            PopulateSideMenu(buttonName);
        }
        private void ToggleColorPickerVisibility(string buttonName)
        {
            foreach (var b in _content._tabButton)
            {
                // The first child of each tab button serves as its active marker. Only the button
                // whose name matches shows it.
                b.transform.GetChild(0).gameObject.SetActive(b.name == buttonName);
            }
        }

        /// <summary>
        /// Used with false by the library and mapping-layer tabs. It also drops any picked missing
        /// values, hides the new-section box and disables the edit button.
        /// </summary>
        private void EnableAttributeLayout(bool enable)
        {
            newColorValForMissAttribute.Clear();
            EnableAttributeMappingLayout(enable);
            SetCreateRgbButtonVisibility(false);
            ToggleEditButton(false);
            _content._newSectionContainer.gameObject.SetActive(false);
            _content._colorLibraryMenuScrollRect.gameObject.SetActive(false);
        }
        private void EnableAttributeMappingLayout(bool enable)
        {
            // The library container and the mapping container are always shown in opposition to
            // each other.
            _content._colorLibraryContainer.gameObject.SetActive(!enable);
            _content._colorMappingContainer.gameObject.SetActive(enable);
        }
        private void SetCreateRgbButtonVisibility(bool isVisible)
        {
            // Deactivates every button in _createRbgColorButtons.
            foreach (var button in _content._createRbgColorButtons) { button.gameObject.SetActive(false); }
        }
        /// <summary>
        /// Returns the first sublayer whose DataType text equals the argument, cast with "as". If
        /// there is no match, or the first match is not a MapObjectSubLayer, the result is null.
        /// </summary>
        private MapObjectSubLayer GetActiveMapObjectSubLayer(string datatype)
        {
            var subLayers = Singleton<LayerManager>.Instance.SubLayers;

            foreach (var item in subLayers)
            {
                if (item.DataType.ToString() == datatype)
                    return item as MapObjectSubLayer;
            }
            
            return null;
        }
        /// <summary>
        /// Prepares the drawer for a new or edited mapping: it shows the name field prefilled with
        /// "New {attribute}" and labels the save button Update or Create. Outside edit mode it
        /// starts a fresh mapping with a new Guid and empty temporary values. Setting the counter
        /// to 0 also disables the save button.
        /// </summary>
        private void EnableNewColorMapUI()
        {
            _activeColorSectionOptionDrawer._subOptionInputField.gameObject.SetActive(true);
            _activeColorSectionOptionDrawer._subOptionInputField.text = $"New {_selectedAttributeName}";

            _content._createColorSectionButton.transform.GetChild(0).GetComponent<TMP_Text>().text = _isOnEditMode ? "Update" : "Create";
            ClearSelectedItems(false);
            
            if(!_isOnEditMode)
            {
                _newColorMapping = new ColorMapping(Guid.NewGuid(), _selectedDataType, ColorManager.ColorAttributeName(_selectedAttributeName));
                _tempColorMappingValues = new Dictionary<string, IMappedColor>();
            }
            UpdateSelectedLegendItemCounter(0);
        }

        #region Attribute Mapping Logic
        private string[] dataTypeValue, attributeTypeValue;

        /// <summary>
        /// Builds a map from data type to the names of its STRING-typed attributes, skipping
        /// WELL_HEADER. Entries that share a data type are merged. For example, two entries for
        /// type X holding [a] and [b] produce X → [a, b].
        /// </summary>
        private void AttributesHierarchyLayout()
        {
            //create attribute hierarchy root from filter manager list of advance filter attribute
            List<FilterAttributes> advFilterAttributesList = FilterManager.Instance.AdvancedFilterAttributes;

            Dictionary<string, List<string>> attributeList = new Dictionary<string, List<string>>();

            foreach (var item in advFilterAttributesList.Where(x => x.FilterDataType != DataType.WELL_HEADER.ToString()))
            {
                List<string> value = item.Attributes.Where(x => x.ValueType == "STRING").Select(y => y.Name).ToList();

                if (attributeList.ContainsKey(item.FilterDataType)) 
                    attributeList[item.FilterDataType].AddRange(value);
                else
                    attributeList.Add(item.FilterDataType, value);
            }

            // With no attributes yet, the loader and interaction blocker stay up. The method then
            // waits for the filter manager to report available attributes and rebuilds when it
            // does.
            if (!attributeList.Any())
            {
                ToggleLoadingBar(false);
                FilterManager.Instance.OnAvailableFilterAttribute += RefreshAttributeHierarchyLayout;
                return;
            }

            // Passing true hides the loader and shows the attribute values and the footer.
            ToggleLoadingBar(true);
            
           _content._hierarchyView.Init(attributeList);
           
            SetAttributeButtonAction(_content._hierarchyView.HierarchyListItems);
            
            // Once set, later visits to the mapping tab only refresh labels instead of rebuilding.
            _attributeLayoutGenerated = true;
        }

        /// <summary>
        /// Called while the handler is subscribed once. If the rebuild still finds no attributes,
        /// it subscribes again, and the following removal takes away only one copy, so the handler
        /// stays subscribed. If the rebuild succeeds, the handler ends up unsubscribed.
        /// </summary>
        private void RefreshAttributeHierarchyLayout(List<FilterAttributes> obj)
        {
            AttributesHierarchyLayout();
            FilterManager.Instance.OnAvailableFilterAttribute -= RefreshAttributeHierarchyLayout;
        }

        /// <summary>
        /// Hooks each hierarchy item so that choosing an attribute rebuilds the grid and refreshes
        /// indicators. On first use it defaults to the first attribute of the first item, then
        /// builds that grid unless editing.
        /// </summary>
        private void SetAttributeButtonAction(List<HierarchyListItem> hierarchyList)
        {
            foreach (var item in hierarchyList)
            {
                item.OnAttributeItemSelected += GenerateMappingColorGrid;
                item.OnAttributeButtonSelected += RefreshHierarchyButtonIndicator;
            }
                
            if (_selectedAttributeName == string.Empty && _selectedDataType == string.Empty)
            {
                _selectedAttributeName = hierarchyList.First().GetFirstAttributeItem().AttributeLabel.text;
                _selectedDataType = hierarchyList.First().GetListItemHeader();
            }
            RefreshHierarchyButtonIndicator();
            
            if(!_isOnEditMode)
                GenerateMappingColorGrid(_selectedDataType, _selectedAttributeName);
        }
        
        /// <summary>
        /// Refreshes each item's indicator, and leaves the save button interactable only in edit
        /// mode.
        /// </summary>
        private void RefreshHierarchyButtonIndicator()
        {
            foreach (var item in _content._hierarchyView.HierarchyListItems)
            {
                item.RefreshButtonIndicator();
            }
            
            SetSaveButtonInteraction(_isOnEditMode);
        }
        /// <summary>
        /// Relabels each attribute button with its color section name when ColorSections contains
        /// it, or with "Not mapped" otherwise.
        /// </summary>
        private void RefreshHierarchyListItem()
        {
            foreach (var item in _content._hierarchyView.HierarchyListItems)
            {
                foreach (var itemButton in item.AttributesButtonList)
                {
                    var attributeName = ColorManager.ColorAttributeName(itemButton.transform.GetComponent<AttributeItemButton>().AttributeLabel.text);
                    var mappedName = ColorManager.ColorSections.Contains(attributeName) ? attributeName : "Not mapped";
                    itemButton.transform.GetComponent<AttributeItemButton>().RefreshLabel(itemButton.transform.GetComponent<AttributeItemButton>().AttributeLabel.text, mappedName);
                }
            }
        }
        #endregion

        #region dropDown Attribute Logic
        
        /// <summary>
        /// Handler for attribute selection. It unticks preset select-all and drops missing-value
        /// picks before the grid is rebuilt, so old picks do not carry over to another attribute.
        /// </summary>
        private void GenerateMappingColorGrid(string dataType, string attributeName) {
            _content._selectAllPresetItemToggle.isOn = false;
            _content._missingColorContainer.gameObject.SetActive(false);
            newColorValForMissAttribute.Clear();
            SetFilterAttributeColor(dataType, attributeName);
        }
        /// <summary>
        /// Selecting an attribute always leaves edit mode. The fields are set before the drawer and
        /// grid are rebuilt because both read them.
        /// </summary>
        private void SetFilterAttributeColor(string datatype, string selectedAttribute) {
            SetNotificationText(false);
            _selectedAttributeLayer = GetActiveMapObjectSubLayer(datatype);
            _selectedAttributeName = selectedAttribute;
            _selectedDataType = datatype;
            _isOnEditMode = false;
            
            ToggleEditButton(false);
            SetColorSectionOptionDrawer(selectedAttribute);
            RefreshAttributeColorGrid();
        }
        
        /// <summary>
        /// Detaches this modal's handlers from every drawer in the container, then reattaches them
        /// to the active drawer. The active drawer is a child of that container, so it keeps
        /// exactly one subscription per handler across repeated calls.
        /// </summary>
        private void SetColorSectionOptionDrawer(string selectedAttribute)
        {
            _content._footerContainer.gameObject.SetActive(true);
            
            if(_content.ColorSectionOptionDrawerContainer.RectTr().childCount > 0)
            {
                foreach (var obj in _content.ColorSectionOptionDrawerContainer.RectTr())
                {
                    var drawer = ((Transform)obj).GetComponent<ColorSectionOptionDrawer>();
                    if (drawer != null)
                    {
                        drawer.OnSubOptionButtonClicked -= EditColorMapping;
                        drawer._addNewSubOption.onClick.RemoveListener(AddNewMapping);
                        drawer.ClearSubOptionLayout();
                    }
                    else
				        Debug.Log("No subOptionDrawer found in the container");
                }
            }
            //if _activeColorSectionOptionDrawer is null then adda new prefab to the color section drawer container
            if (_activeColorSectionOptionDrawer == null)
            {
                // Created once and stretched across the top of the container. Later calls only
                // re-initialize it.
                _activeColorSectionOptionDrawer = Instantiate(_content.ColorSectionOptionDrawerPrefab,
                    _content.ColorSectionOptionDrawerContainer.RectTr());
                _content.ColorSectionOptionDrawerContainer.RectTr().SetDeltaWidth(150);
                _activeColorSectionOptionDrawer.RectTr().sizeDelta = Vector2.one;
                _activeColorSectionOptionDrawer.RectTr().anchorMin = new Vector2(0, 1);
                _activeColorSectionOptionDrawer.RectTr().anchorMax = new Vector2(1, 1);
                _activeColorSectionOptionDrawer.RectTr().pivot = new Vector2(0.5f, 1);
                _activeColorSectionOptionDrawer.RectTr().offsetMax = Vector2.zero;
                _activeColorSectionOptionDrawer.RectTr().offsetMin = Vector2.zero;
                _activeColorSectionOptionDrawer.GetComponent<VerticalLayoutGroup>().reverseArrangement = true;
            }
            
            // The drawer is keyed by the color attribute name and starts closed.
            _activeColorSectionOptionDrawer.Init(ColorManager.ColorAttributeName(selectedAttribute)); 
            _activeColorSectionOptionDrawer.SetDrawerOpen(false);
            _activeColorSectionOptionDrawer.gameObject.SetActive(true);
            _activeColorSectionOptionDrawer.OnSubOptionButtonClicked += EditColorMapping;
            _activeColorSectionOptionDrawer._addNewSubOption.onClick.AddListener(AddNewMapping);
        }

        private void ToggleEditButton(bool isEditButtonEnable)
        {
            _content._editColorMapButton.interactable = isEditButtonEnable;
        }
        /// <summary>
        /// True only when a sublayer was found for the selected data type and LayerManager still
        /// holds a sublayer of that DataType. OnColorMappingSaved calls ActivateColorMap only on
        /// true.
        /// </summary>
        private bool SetActiveColorMapButton() { 
            return _selectedAttributeLayer != null && Singleton<LayerManager>.Instance.SubLayers.Any(subLayer => subLayer.DataType == _selectedAttributeLayer.DataType);
        }
        /// <summary>
        /// Leaves edit mode and closes the drawer. It then deactivates the sub-option active on the
        /// first layout item and rebuilds the grid. Outside edit mode, that rebuild starts a new
        /// mapping through EnableNewColorMapUI when the attribute has preset values or a mapping.
        /// </summary>
        private void AddNewMapping()
        {
            _isOnEditMode = false;
            _activeColorSectionOptionDrawer.SetDrawerOpen(false);
            // FirstOrDefault can return null when the sub-option layout has no items, and then no
            // sub-option is active.
            var prevActiveSubOption = _activeColorSectionOptionDrawer.GetSubOptionLayout().LayoutUiItems.FirstOrDefault()?.GetActiveSubOption();
            
            if (prevActiveSubOption != null)
            {
                prevActiveSubOption.DeactivateSubOption();
                prevActiveSubOption = null;
            }

            RefreshAttributeColorGrid();
        }

        private void OnSaveButtonClicked()
        {
            // The same button creates or updates, depending on _isOnEditMode.
            if (_isOnEditMode)
                OnEditMappingButtonClicked();
            else
                CreateColorMapping();
        }

        #endregion

        #region colorize logic for new section

        /// <summary>
        /// Validates in order: at least one changed value, then a non-blank name. The first failure
        /// shows a message and stops. The save result comes back through OnColorMappingSaved.
        /// </summary>
        private void CreateColorMapping()
        {
            //1. Set the name of the color section
            //2. Use all temp color values with contentId from the api POST response
            _newColorMapping.MappedValues = new Dictionary<string, IMappedColor>(_tempColorMappingValues);
            
            // Uses a copy, so later edits to the temporary values do not change the mapping being
            // saved.
            if (!_newColorMapping.MappedValues.Any())
            {
                SetNotificationText(true, "No attribute color has been modified. You need to override at least one to create a new color section.");
                return;
            }
            
            var colorMappingNote = _activeColorSectionOptionDrawer._subOptionInputField.text;

            if (string.IsNullOrWhiteSpace(colorMappingNote))
            {
                SetNotificationText(true, "The color section name is empty. Please set a name with at least one character.");
                return;
            }

            _newColorMapping.Name = colorMappingNote;
            
             // The drawer stays in its loading state until OnColorMappingSaved turns it off.
             _activeColorSectionOptionDrawer.SetDrawerLoading(true);
             ColorDataModalServices.Instance.SaveColorMapping(_newColorMapping);
        }
        
        /// <summary>
        /// The mapping is registered with ColorManager and the services, and its settings are
        /// stored, only after the result flag reports success.
        /// </summary>
        private void OnColorMappingSaved(bool obj)
        {
            // Loading is turned off first, so the drawer recovers on both success and failure.
            _activeColorSectionOptionDrawer.SetDrawerLoading(false);
            
            if (!obj)
            {
                SetNotificationText(true, $" There was an issue creating a color map for {_newColorMapping.DataAttributeName}. Please try again.");
                return;
            }

            // The mapping is added to both lists and both settings stores before any UI reacts to
            // it.
            Singleton<ColorManager>.Instance.PresetColorMappings.Add(_newColorMapping);
            Singleton<ColorDataModalServices>.Instance.CustomColorMappings.Add(_newColorMapping);
            Singleton<ColorManager>.Instance.AddUpdateColorMappingSetting(_newColorMapping.DataAttributeName, _newColorMapping.ContentId, true);
            Singleton<ColorManager>.Instance.AddUpdateColorMappingUserSetting(_newColorMapping.DataAttributeName);

            SetNotificationText(true, $"New color mapping for {_newColorMapping.DataAttributeName} has been created successfully. " +
                                          "You can continue editing or view it in the Color set editor tab.");
            
            // The map is recolored only when the selected data type still has a sublayer.
            if (SetActiveColorMapButton())
            {
                ActivateColorMap();
                Singleton<ColorManager>.Instance.OnMappingLayerUpdated?.Invoke(_newColorMapping.DataAttributeName);
            }

            //reset colorLegend active Color indicator
            ClearSelectedItems(false);
            ClearAllColorLegendItem();
            UpdateSelectedLegendItemCounter(0);
            
            // In the mapping tab, the new mapping is reopened in edit mode, so further changes
            // update it instead of creating another one.
            if (ColorManager.ColorDataModalState == ColorDataModalState.AttributeMapping)
                EditColorMapping(_newColorMapping);
            _content._createColorSectionButton.targetGraphic.color = ApplicationSettings.Theme.UiStyle.Button;
        }
        
        private void SetSaveButtonInteraction(bool active)
        {
            _content._createColorSectionButton.interactable = active;
        }
        
        private void SetNotificationText(bool isVisible, string notificationText = null)
        {
            // Moves the footer up by 25 to make room for the message and back to 0 when the
            // message is hidden. A null text keeps the previous message.
            _content._footerContainer.anchoredPosition = isVisible ? new Vector2(_content._footerContainer.anchoredPosition.x, 25) : new Vector2(_content._footerContainer.anchoredPosition.x, 0);
            _content._mappingNotificationtext.gameObject.SetActive(isVisible);
            if (notificationText != null)
            {
                _content._mappingNotificationtext.text = notificationText;
            }
        }
        
        /// <summary>
        /// Creates a named mapping for an attribute that has no preset colors. With an empty name
        /// it sends nothing and only hides the new-section box. The result goes through
        /// OnColorMappingSaved like any other creation.
        /// </summary>
        private void CreateNewSectionForMissingColor()
        {
            if (!string.IsNullOrEmpty(_content._newSectionInputField.text))
            {
                _activeColorSectionOptionDrawer._subOptionInputField.text = _content._newSectionInputField.text;
                _newColorMapping = new ColorMapping(Guid.NewGuid(),_activeColorSectionOptionDrawer._subOptionInputField.text, _selectedDataType, _selectedAttributeName);

                _activeColorSectionOptionDrawer.SetDrawerLoading(true);
                ColorDataModalServices.Instance.SaveColorMapping(_newColorMapping);
            }

            _content._footerContainer.gameObject.SetActive(true);
            _content._newSectionContainer.gameObject.SetActive(false);
            _content._missingColorHeader.gameObject.SetActive(true);

            // The new-section box changed visibility, so the enclosing layout two levels up is
            // rebuilt immediately.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_content._newSectionContainer.transform.parent.parent.RectTr());
        }
        #endregion

        #region Edit existing mapping

        /// <summary>
        /// Opens an existing mapping for editing. It is called from a drawer sub-option click and
        /// after a successful save. The notification is kept only when the same mapping is
        /// reopened, which preserves the success message shown after saving.
        /// </summary>
        public void EditColorMapping(ColorMapping editColorMap)
        {
            _tempColorMappingValues = new Dictionary<string, IMappedColor>();
            _activeColorSectionOptionDrawer.SetDrawerLoading(false);
            if (!_newColorMapping.ContentId.Equals(editColorMap.ContentId)) 
                SetNotificationText(false);

            //set the variables
            _selectedDataType = editColorMap.DataType;
            _isOnEditMode = true;

            // Finds the filter attribute whose color name matches the mapping. For example, with
            // attributes [A, B] where only B's color name matches, this yields ["", "B"], and the
            // first non-empty entry gives B.
            var attributeName = FilterManager.Instance.AdvancedFilterAttributes.FirstOrDefault((filterAttributes) => filterAttributes.FilterDataType == _selectedDataType)?.Attributes.Select(attribute => ColorManager.ColorAttributeName(attribute.Name) == editColorMap.DataAttributeName ? attribute.Name : string.Empty).ToArray();
            if (attributeName != null && attributeName.Any(name => name != string.Empty))
            {
                _newColorMapping = editColorMap;
                _selectedAttributeName = attributeName.FirstOrDefault(name => name != string.Empty);
            }else
            {
                Debug.Log($"Could not find relevant attribute name for {editColorMap.DataAttributeName}");
                return;
            }
            
            ToggleEditButton(true);
            // _isOnEditMode is already true, so the mapping tab refreshes labels without
            // regenerating the grid for the old attribute.
            SetTabButtonState("Case2TabButton");
            //hierarchy view 
            //get hierarchylist item, if the listItemHeader has same name then invoke OnButtonClicked Action

            var item = _content._hierarchyView.HierarchyListItems.FirstOrDefault((listItem) => string.Equals(listItem.GetListItemHeader(), editColorMap.DataType, StringComparison.OrdinalIgnoreCase));
            if (item != null)
            {
                var itemButton = item.AttributesButtonList.FirstOrDefault((button) => string.Equals(ColorManager.ColorAttributeName(button.transform.GetChild(0).GetComponent<TMP_Text>().text), editColorMap.DataAttributeName, StringComparison.OrdinalIgnoreCase));
                if (itemButton != null)
                {
                    // Invoked only when the matching attribute button exists. This runs the item's
                    // selection event, which refreshes the hierarchy indicators.
                    item.OnAttributeButtonSelected.Invoke();

                }
            }
            //4.(OnAttributesCallBack)
            SetColorSectionOptionDrawer(_selectedAttributeName);
            // In edit mode, preset classification uses the mapping's own keys, so the preset grid
            // shows exactly the mapped values.
            RefreshAttributeColorGrid();
            
            _activeColorSectionOptionDrawer._subOptionInputField.gameObject.SetActive(true);
            // Replaces the "New {attribute}" text set during the rebuild with the mapping's real
            // name.
            _activeColorSectionOptionDrawer._subOptionInputField.text = editColorMap.Name;
        }
        /// <summary>
        /// Merges unsaved values into the mapping in place, with a new value for an existing key
        /// replacing the old one. It then takes the name from the input and sends the edit.
        /// </summary>
        private void OnEditMappingButtonClicked()
        {
            //1.get data from the temp section. add the value to the mapping
            foreach (var item in _tempColorMappingValues)
            {
                _newColorMapping.MappedValues[item.Key] = item.Value;
            }
            //2. Update the name
            _newColorMapping.Name = _activeColorSectionOptionDrawer._subOptionInputField.text;
            
            //3. Deactivate drawer and use a loader top toggle
            _activeColorSectionOptionDrawer.SetDrawerLoading(true);

            //4. Save
            ColorDataModalServices.Instance.EditColorMapping(_newColorMapping);
            // Any earlier edit-result subscription is removed first, so the handler is subscribed
            // once. It unsubscribes itself only when a save completes with a blank name.
            ColorDataModalServices.Instance.OnColorMappingEdited -= OnColorMappingUpdated;
            ColorDataModalServices.Instance.OnColorMappingEdited += OnColorMappingUpdated;
        }
        
        private void OnColorMappingUpdated(bool obj)
        {
            // Loading is turned off first, so the drawer recovers on both success and failure.
            _activeColorSectionOptionDrawer.SetDrawerLoading(false);
            if (!obj)
            {
                SetNotificationText(true, $"There was an issue while updating {_newColorMapping.Name}.");
                return;
            }

            if (!string.IsNullOrWhiteSpace(_newColorMapping.Name))
            {
                // On success with a name, the method clears selection and edit markers, notifies
                // mapping-layer listeners and resets the counter.
                SetNotificationText(true, "The color set was updated successfully.");

                ClearSelectedItems(false);
                ClearAllColorLegendItem();
                Singleton<ColorManager>.Instance.OnMappingLayerUpdated?.Invoke(_newColorMapping.DataAttributeName);
                _content._createColorSectionButton.interactable = false;
                UpdateSelectedLegendItemCounter(0);
            }
            else
            {
                Debug.Log($"Mapping successfully updated with Id {_newColorMapping.ContentId} and name {_newColorMapping.Name}.");
                ColorDataModalServices.Instance.OnColorMappingEdited -= OnColorMappingUpdated;
            }
        }
        #endregion

        #region Delete existing mapping

        public void DeleteColorMapping(ColorMapping obj)
        {
            // Passes the mapping to the services and logs its id and name.
            ColorDataModalServices.Instance.DeleteColorMapping(obj);
            Debug.Log($"Mapping successfully deleted with Id {obj.ContentId} and name {obj.Name}");
        }
        #endregion

        #region Color Legend selection and update logic
        //this is for the missing color grid and for the preset color grid(duplicate for preset color attribute)
        // [Input/Popup](Edit Button)-executes-[SubscriptionLayout](Add or update an item) -changes-[EditIndicator]

        private void ColorFromColorPicker(string selectedAttributeValue, Color customColor)
        {
            // Wraps the picked color as a new ColorRGB with a fresh Guid, the color attribute name
            // and the lowercased value. If that value was a picked missing value, its gray
            // placeholder is replaced with the chosen color.
            var rgbCustomColor = new ColorRGB(Guid.NewGuid(),ColorManager.ColorAttributeName(_selectedAttributeName),
                selectedAttributeValue.ToLower(), customColor.ToRgb());
            if (newColorValForMissAttribute.ContainsKey(selectedAttributeValue))
            {
                newColorValForMissAttribute[selectedAttributeValue] = customColor;
            }
            UpdateColorLegendItemColor(rgbCustomColor, true);
        }
        private void ColorFromLibrary(string attributeValue, Guid id)
        {
            // Resolves the library color by id. Its color replaces the placeholder of a matching
            // picked missing value.
            var mappedRGBColor = ColorManager.GetSectionElementRGBFromId(id);
            if (newColorValForMissAttribute.ContainsKey(attributeValue))
            {
                newColorValForMissAttribute[attributeValue] = mappedRGBColor.Color.ToUnityColor();
            }
            UpdateColorLegendItemColor(mappedRGBColor, false);
        }
        private void UpdateColorLegendItemColor(ColorRGB mappedRGBColor, bool isColorFromColorPicker)
        {
            // Picked missing values are moved into the preset grid first, which also selects them,
            // so the loop below paints them as well.
            TransferMissingITemToPreset(mappedRGBColor.Color.ToUnityColor(), isColorFromColorPicker);
            
            if (!_selectedLegendItems.Any())
                return;

            foreach (var legendItem in _selectedLegendItems)
            {
                // Values that came from the missing grid are painted gray before the chosen color
                // is applied.
                if (newColorValForMissAttribute.Any() && newColorValForMissAttribute.ContainsKey(legendItem.GetLabelText()))
                {
                    legendItem.UpdateColorLegendItemVisual(Color.gray);
                }
                legendItem.UpdateColorLegendItemVisual(mappedRGBColor.Color.ToUnityColor());
                
                // Only items whose edited marker reports a change are recorded. Picker colors
                // store the color itself, and library colors store the library entry's ContentId.
                if (legendItem.IsEditedIndicatorChanged())
                {
                    // Keys are stored lowercase. For example, the label "Gas" is stored as "gas".
                    // The case-insensitive check finds it, and ToLower reaches the same key.
                    if (_tempColorMappingValues.Keys.Contains(legendItem.GetLabelText(), StringComparer.OrdinalIgnoreCase))
                    {
                        if(isColorFromColorPicker)
                            _tempColorMappingValues[legendItem.GetLabelText().ToLower()].Color = mappedRGBColor.Color;
                        else
                            _tempColorMappingValues[legendItem.GetLabelText().ToLower()].ContentId = mappedRGBColor.ContentId;
                    }
                    else
                    {
                        if (isColorFromColorPicker)
                            _tempColorMappingValues.Add(legendItem.GetLabelText().ToLower(), new ColorFromColorPicker(mappedRGBColor.ContentId, mappedRGBColor.Color));
                        else
                            _tempColorMappingValues.Add(legendItem.GetLabelText().ToLower(), new ColorFromLibrary(mappedRGBColor.ContentId));
                    }
                }
            }

            // The counter counts edited items in the preset grid, not the selected items.
            var itemCount = _content._presetColorGridLayout.GetActiveLegendItems().Count(item => item.IsEditedIndicatorChanged());
            UpdateSelectedLegendItemCounter(itemCount);
        }
        /// <summary>
        /// For a library color, every picked missing value moves to the preset grid. For a picker
        /// color, values whose stored color equals the new color are skipped. Values already in the
        /// preset list are skipped inside RefreshPresetColorLayout. The loop runs over a copy of
        /// the dictionary.
        /// </summary>
        private void TransferMissingITemToPreset(Color mappedColor, bool isColorFromColorPicker)
        {
            var tempData = new Dictionary<string, Color>(newColorValForMissAttribute);
            if (tempData.Any())
            {
                foreach (var item in tempData.Keys)
                {
                    if (!isColorFromColorPicker)
                    {
                        RefreshPresetColorLayout(item, mappedColor.ToRgb());
                        continue;
                    }
                    
                    if(!tempData[item].Equals(mappedColor))
                        RefreshPresetColorLayout(item, mappedColor.ToRgb());

                }
            }
        }

        /// <summary>
        /// Also serves as the picker's visibility handler, where true means the picker was just
        /// shown. With Ctrl held, the picker is reopened and the selection kept, which lets a
        /// multi-selection survive the picker closing. Unticking a select-all toggle that was on
        /// fires its handler.
        /// </summary>
        private void ClearSelectedItems(bool dataModalIsActive)
        {
            if (dataModalIsActive)
                return;

            //get all selected items and toggle it off 
            if (InputHandler.CtrlIsPressed)
            {
                _content.dataModelColorPickerPopup.SetVisible(true);
                return;
            }
            foreach (var item in _selectedLegendItems)
            {
                item.IsSelected = false;
                item.SetColorLegendButtonActiveIndicator(false);
            }
            _selectedLegendItems.Clear();

            _content._selectAllPresetItemToggle.isOn = false;
            _content._selectAllMissingItemToggle.isOn = false;
        }

        /// <summary>
        /// Items are matched by label. A selected item clicked without Ctrl is deselected, and with
        /// Ctrl it stays selected. An unselected item is added, and the picker switches to Multiple
        /// once more than one item is selected. Callers set the active markers for added items.
        /// </summary>
        private void UpdateSelectedLegendItems(ColorLegendItem legendItem)
        {
            if (legendItem == null)
                return;

            //changes made to the list should only persist no new or cancel events occurred yet
            if (CheckLegendItemSelected(legendItem))
            {
                if (!InputHandler.CtrlIsPressed)
                {
                    legendItem.IsSelected = false;
                    legendItem.SetColorLegendButtonActiveIndicator(false);
                    _selectedLegendItems.Remove(legendItem);
                    return;
                }
            }
            else
            {
                legendItem.IsSelected = true;
                _selectedLegendItems.Add(legendItem);
                if (_selectedLegendItems.Count > 1)
                {
                    _content.dataModelColorPickerPopup.ColorSelectionType = DataModelColorPicker.SelectionType.Multiple;
                }
            }
        }
        private bool CheckLegendItemSelected(ColorLegendItem legendItem)
        {
            if (legendItem == null)
                return false;

            // Compares labels with case-sensitive ordinal equality.
            return _selectedLegendItems.Where(item => string.Equals(item.GetLabelText(), legendItem.GetLabelText()))
                .ToArray()
                .Any();
        }

        private void UpdateSelectedLegendItemCounter(int selectedLegendItemCount)
        {
            // The save button is interactable only while the count is above zero.
            _content._selectedLegendItemCounter.text = $"{selectedLegendItemCount} unsaved changes";
            SetSaveButtonInteraction(selectedLegendItemCount > 0);
        }

        #endregion

        #region Color Legend generation (attribute color grid) and interaction logic

        /// <summary>
        /// Removes old edit listeners, then reclassifies values, then rebuilds the grids. This
        /// order keeps stale listeners off the grids that are reused.
        /// </summary>
        private new void RefreshAttributeColorGrid()
        {
            UnSubscribeColorLegendItem();
            GetAttributeWithPresetColor();
            SetAttributeColorValue();
        }

        /// <summary>
        /// Splits the values of the selected attribute into preset-colored and missing lists. Each
        /// attribute's Value is enumerated as a collection. For example, values [Oil, oil, Water]
        /// with a section holding "oil" give preset [Oil] and missing [Water]. The preset list
        /// ignores case when removing duplicates. Hydrocarbon types are split into their
        /// components.
        /// </summary>
        private void GetAttributeWithPresetColor()
        {
            //empty the current preset list value
            var selectedAttributeValues = FilterManager.Instance.AdvancedFilterAttributes
                .Where(x => x.FilterDataType == _selectedDataType)
                .SelectMany(y => y.Attributes)
                .Where(x=>x.Name == _selectedAttributeName);

            var colorSectionName = ColorManager.ColorAttributeName(_selectedAttributeName);

            string colorMappingDataAttributeName = string.Empty;
            // With no color section for this attribute, every value goes to the missing list
            // unchanged.
            if (ColorManager.TryGetColorSection(colorSectionName))
                colorMappingDataAttributeName = colorSectionName;
            
            _content._presetColorGridLayout.Clear();
            _content.mappingLayerGridLayout.Clear();
            _attributeValueWithNoPresetColor.Clear();
            _attributeValueWithPresetColor.Clear();

            //check if color sections has value and consolidate the items with preset color vs ones that doesnt
            if (colorMappingDataAttributeName != string.Empty)
            {
                //this selects existing ColorMappings
                foreach (var attribute in selectedAttributeValues)
                {
                    foreach (var attributeValue in (IEnumerable) attribute.Value)
                    {
                        if (CheckForPresetColorValue(colorMappingDataAttributeName, attributeValue.ToString()))
                        {
                            if(!_attributeValueWithPresetColor.Contains(attributeValue.ToString(), StringComparer.OrdinalIgnoreCase))
                            {
                                if (colorMappingDataAttributeName == "Hydrocarbon type")
                                    GetHydroCarbonType(attributeValue.ToString());
                                else _attributeValueWithPresetColor.Add(attributeValue.ToString());
                            }
                            continue;
                        }

                        if (colorMappingDataAttributeName == "Hydrocarbon type")
                            GetHydroCarbonType(attributeValue.ToString());
                        else _attributeValueWithNoPresetColor.Add(attributeValue.ToString());
                    }
                }
            }
            else
            {
                foreach (var attribute in selectedAttributeValues)
                {
                    foreach (var attributeValue in (IEnumerable) attribute.Value)
                    {
                        _attributeValueWithNoPresetColor.Add(attributeValue.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Splits a hydrocarbon type into components and classifies each one against the
        /// "Hydrocarbon type" section. Preset components are stored lowercase. Missing components
        /// skip duplicates with a case-sensitive check.
        /// </summary>
        private void GetHydroCarbonType(string attributeValue)
        {
            var enumTypeComponents = MaterialFactory.HcTypeToComponents(attributeValue.ToUpper());

            foreach (var component in enumTypeComponents)
            {
                if (CheckForPresetColorValue("Hydrocarbon type", component))
                {
                    if(!_attributeValueWithPresetColor.Contains(component, StringComparer.OrdinalIgnoreCase))
                            _attributeValueWithPresetColor.Add(component.ToLower());
                    continue;   
                }

                if (!_attributeValueWithNoPresetColor.Contains(component))
                    _attributeValueWithNoPresetColor.Add(component);
            }
        }

        /// <summary>
        /// In edit mode, only the edited mapping's keys decide whether a value is preset, and the
        /// color section is ignored. Otherwise the value must be an element name of an existing
        /// section, compared without regard to case.
        /// </summary>
        private bool CheckForPresetColorValue(string colorSectionName, string attributeValue)
        {
            if (_isOnEditMode)
                return _newColorMapping.MappedValues.Keys.Contains(attributeValue, StringComparer.OrdinalIgnoreCase);

            return ColorManager.TryGetColorSection(colorSectionName) &&
                   ColorManager.GetSectionElementNames(colorSectionName).Contains(attributeValue, StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Builds both grids from the classified lists. The preset container is always shown, and
        /// the missing container only when missing values exist. For example, with no section, no
        /// mapping and no edit mode, every value is missing: the footer hides, the missing grid
        /// dims, and the new-section box opens prefilled with "New {attribute}".
        /// </summary>
        private void SetAttributeColorValue()
        {
            _content._missingColorGridToggle.isOn = false;
            _content._presetColorHeader.text = $"{_selectedDataType}: {_selectedAttributeName}";
            _content._presetColorContainer.gameObject.SetActive(true);
            //check if attributeValueWithPrsCol is not empty
            if (_attributeValueWithPresetColor.Any())
            {
                _content._presetColorGridLayout.Clear();
                _content._presetColorHeader.text = $"{_selectedDataType}: {_selectedAttributeName}";
                GenerateMappedColorGrid(_content._presetColorGridLayout, _attributeValueWithPresetColor.ToArray(),
                    true);
            }

            //check if attributeValueWithNoPrsCol is not empty
            if (_attributeValueWithNoPresetColor.Any())
            {
                _content._missingColorContainer.gameObject.SetActive(true);
                _content._missingColorHeader.gameObject.SetActive(true);
                _content._missingColorHeader.text = $"Missing color";
                GenerateMissingFlexColorGrid(_content._missingColorGridLayout, _attributeValueWithNoPresetColor.ToArray(),true);
            }else _content._missingColorContainer.gameObject.SetActive(false);

                //check if color sections has value and consolidate the items prio: has preset color, custom section, missing color
            var hasColorMapping = ColorManager.PresetColorMappings.Any(x => string.Equals(ColorManager.ColorAttributeName(x.DataAttributeName), ColorManager.ColorAttributeName(_selectedAttributeName), StringComparison.OrdinalIgnoreCase));
            if (!_isOnEditMode)
            {
                //if has any preset color.  
                var  canCreateSection = !(_attributeValueWithPresetColor.Any() || hasColorMapping);
                _content._newSectionContainer.gameObject.SetActive(canCreateSection);
                _content._newSectionInputField.text = canCreateSection ? $"New {_selectedAttributeName}" : "";
            }else
            {
                _content._newSectionContainer.gameObject.SetActive(false);
            }

            // This runs after the missing grid is built because SetLegendItemInteraction iterates
            // that grid's items.
            _content._footerContainer.gameObject.SetActive(_attributeValueWithPresetColor.Any()|| hasColorMapping);
            SetLegendItemInteraction(_attributeValueWithPresetColor.Any()||hasColorMapping);
            
            if (_attributeValueWithPresetColor.Any()|| hasColorMapping)
                EnableNewColorMapUI();
        }
        
        /// <summary>
        /// Colors each missing value with ColorManager.GetColor. In edit mode, with a non-empty
        /// mapping, the color is taken from the mapping's own entry first, then from the preset
        /// mapping for this attribute, and otherwise it is gray. Legend images are hidden. Edits
        /// are wired through EditButtonClicked instead of onClick.
        /// </summary>
        private void GenerateMissingFlexColorGrid(ColorFlexGridLayout layout, string[] attributeValues, bool isEditable)
        {
            _activeLegendItems.Clear();
            
            var attributeValueColorMap = new List<NamedColor>();
            var isEditableStatus = new List<bool>();

            var currRGB = Color.gray.ToRgb();

            var iter = 0;
            var mappingName = ColorManager.ColorAttributeName(_selectedAttributeName);

            // This is null when no preset mapping exists for the attribute, and the edit-mode
            // branch then falls back to gray.
            var colorMapping = ColorManager.PresetColorMappings.FirstOrDefault(item =>
                Equals(item.DataAttributeName, mappingName));

            while (iter < attributeValues.Count())
            {
                var attributeValue = attributeValues[iter];

                currRGB = ColorManager.GetColor(mappingName, attributeValue);

                if (_isOnEditMode && _newColorMapping.MappedValues != null && _newColorMapping.MappedValues.Any())
                {
                    if (_newColorMapping.MappedValues.ContainsKey(attributeValue.ToLower()))
                    {
                        // An entry of exactly the ColorFromColorPicker type uses its own color,
                        // with the default when none is set. Any other entry is resolved through
                        // its library ContentId.
                        currRGB = _newColorMapping.MappedValues[attributeValue.ToLower()].GetType() == typeof(ColorFromColorPicker) ? 
                            _newColorMapping.MappedValues[attributeValue.ToLower()].Color.GetValueOrDefault() : ColorManager.GetSectionElementColorFromId(_newColorMapping.MappedValues[attributeValue.ToLower()].ContentId);
                    }else if (colorMapping != null && colorMapping.MappedValues.Keys.Contains(attributeValue.ToLower()))
                    {
                        currRGB = ColorManager.GetSectionElementColorFromId(colorMapping.MappedValues[attributeValue.ToLower()].ContentId);
                    }else
                    {
                        currRGB = Color.gray.ToRgb();
                    }
                }
                
                attributeValueColorMap.Add((new NamedColor(attributeValue, currRGB.ToUnityColor())));
                isEditableStatus.Add(isEditable);
                iter++;
            }
            
            layout.InitLayout(attributeValueColorMap, isEditableStatus);
            _activeLegendItems = layout.GetActiveLegendItems().ToList();

            foreach (var legendItem in _activeLegendItems)
            {
                legendItem.DisableLegendImage(true);
            }
            
            SubscribeMissingColorEditButton(_activeLegendItems);
        }
        /// <summary>
        /// Uses the same precedence as the missing grid, plus one more step. The color of a picked
        /// missing value is applied before the edit-mode override. In edit mode that override
        /// replaces it, and values without a mapped color turn gray.
        /// </summary>
        private void GenerateMappedColorGrid(ColorGridLayout layout, string[] attributeValues, bool isEditable)
        {
            _activeLegendItems.Clear();

            var attributeValueColorMap = new List<NamedColor>();
            var isEditableStatus = new List<bool>();

            var currRGB = Color.gray.ToRgb();

            var iter = 0;
            var mappingName = ColorManager.ColorAttributeName(_selectedAttributeName);

            var colorMapping = ColorManager.PresetColorMappings.FirstOrDefault(item =>
                Equals(item.DataAttributeName, mappingName));

            while (iter < attributeValues.Count())
            {
                //assign currString to every attribute
                var attributeValue = attributeValues[iter];
                currRGB = ColorManager.GetColor(mappingName, attributeValue);

                if (newColorValForMissAttribute.ContainsKey(attributeValue))
                {
                    currRGB = newColorValForMissAttribute[attributeValue].ToRgb();
                }
                
                if (_isOnEditMode && _newColorMapping.MappedValues != null && _newColorMapping.MappedValues.Any())
                {
                    if (_newColorMapping.MappedValues.ContainsKey(attributeValue.ToLower()))
                    {
                        currRGB = _newColorMapping.MappedValues[attributeValue.ToLower()].GetType() == typeof(ColorFromColorPicker) ? 
                            _newColorMapping.MappedValues[attributeValue.ToLower()].Color.GetValueOrDefault() : ColorManager.GetSectionElementColorFromId(_newColorMapping.MappedValues[attributeValue.ToLower()].ContentId);
                    }else if (colorMapping != null && colorMapping.MappedValues.Keys.Contains(attributeValue.ToLower()))
                    {
                        currRGB = ColorManager.GetSectionElementColorFromId(colorMapping.MappedValues[attributeValue.ToLower()].ContentId);
                    }else
                    {
                        currRGB = Color.gray.ToRgb();
                    }
                }

                attributeValueColorMap.Add((new NamedColor(attributeValue, currRGB.ToUnityColor())));
                isEditableStatus.Add(isEditable);
                iter++;
            }
            
            layout.InitLayout(attributeValueColorMap, isEditableStatus);
            _activeLegendItems = layout.GetActiveLegendItems().ToList();

            SubscribeColorLegendEditButton(_activeLegendItems);
        }
        
         /// <summary>
         /// Does nothing, and keeps the current header, for null or unknown section names. Entries
         /// sharing a ContentId are shown once, with the first one kept. Every library tile is
         /// read-only.
         /// </summary>
         private void GenerateLibraryColorGrid(string s)
        {
            if (!ColorManager.ColorRgbSections.Contains(s))
                return;

            var attributeValueColorMap = new Dictionary<Guid, NamedColor>();
            var rgbList = new ColorRGB[0];
            var isEditableStatus = new List<bool>();

            //change var of grid layout header
            _content._libraryLayoutHeader.text = s;
            _content._libraryColorGridLayout.Clear();

            // Section membership is an exact, case-sensitive match on the ColorRGB Type.
            rgbList = ColorManager.PresetRGBColor.Where(item => string.Equals(item.Type, s)).ToList().ToArray();
            foreach (var item in rgbList)
            {
                if(!attributeValueColorMap.Keys.Contains(item.ContentId))
                {
                    attributeValueColorMap.Add(item.ContentId, (new NamedColor(item.Name, item.Color.ToUnityColor())));
                    isEditableStatus.Add(false);
                }
            }
            _content._libraryColorGridLayout.InitLayout(attributeValueColorMap, isEditableStatus);
        }
        #endregion
        
        #region Color Legend button action subscription
        /// <summary>
        /// Fades the missing-grid toggle, the search field and each missing item to 0.5 alpha and
        /// disables their input when there is nothing to map into. The items' edit buttons are
        /// disabled as well.
        /// </summary>
        private void SetLegendItemInteraction(bool isInteractable)
        {
            _content._missingColorGridToggle.GetComponent<CanvasGroup>().alpha = isInteractable ? 1 : 0.5f;
            _content._missingColorGridToggle.GetComponent<CanvasGroup>().blocksRaycasts = isInteractable;
            _content._missingColorSearchField.GetComponent<CanvasGroup>().blocksRaycasts = isInteractable;
            _content._missingColorSearchField.GetComponent<CanvasGroup>().alpha = isInteractable ? 1 : 0.5f;
            
            foreach (var legend in _content._missingColorGridLayout.GetActiveLegendItems())
            {
                legend._editColorButton.interactable = isInteractable;
                legend.GetComponent<CanvasGroup>().alpha = isInteractable ? 1 : 0.5f;
            }
        }
        
        /// <summary>
        /// Clears the picker's triggers and old listeners before wiring each preset item, so one
        /// click opens the picker only once. The picker targets both containers and prefers left
        /// alignment.
        /// </summary>
        private void SubscribeColorLegendEditButton(List<ColorLegendItem> activeColorLegendItems)
        {
            //remove listener(optimization: use new temp object) from active legend item and set attribute type is preset color item
            var legendItems = activeColorLegendItems.ToArray();
            _content.dataModelColorPickerPopup.ClearAllTriggers();
            foreach (var legendItem in legendItems)
                legendItem._editColorButton.onClick.RemoveAllListeners();

            _content.dataModelColorPickerPopup.TargetMultiple(new []{_content._presetColorContainer, _content._missingColorContainer});
            _content.dataModelColorPickerPopup.PreferredAlignment = Alignment.Left;

            foreach(var item in legendItems)
            {
                item._editColorButton.onClick.AddListener(() => OnColorLegendEditButtonClicked(item));
            }
            ClearSelectedItems(false);
        }

        /// <summary>
        /// Without Ctrl, this resets to a single selection: missing picks are dropped and the
        /// selection is cleared, so the clicked item is always added. With Ctrl, the item joins the
        /// selection or stays selected. The picker's footer buttons show only for a single
        /// selection.
        /// </summary>
        private void OnColorLegendEditButtonClicked(ColorLegendItem legendItem)
        {
            //prevent showing notification text
            SetNotificationText(false);
            
            if (!InputHandler.CtrlIsPressed)
            {
                _content.dataModelColorPickerPopup.ColorSelectionType = DataModelColorPicker.SelectionType.Single;
                foreach (var item in _content._missingColorGridLayout.GetActiveLegendItems())
                {
                    RefreshMissingColorItemIndicator(item, false);
                }
                newColorValForMissAttribute.Clear();
                ClearSelectedItems(false);
            }
            
            UpdateSelectedLegendItems(legendItem);
            
            _content.dataModelColorPickerPopup.InitializeComponent(legendItem.GetLabelText(), ColorManager.ColorAttributeName(_selectedAttributeName), default);
            
            _content.dataModelColorPickerPopup.SetVisible(true);
            _content.dataModelColorPickerPopup.ToggleFooterButton(_selectedLegendItems.Count <= 1);
            
            ResetColorLegendActiveIndicator(_selectedLegendItems);
        }
        /// <summary>
        /// Assigns, rather than adds, one handler per missing item. Without Ctrl, the other picks
        /// are cleared first. The clicked value gets a gray placeholder and an active marker once.
        /// </summary>
        private void SubscribeMissingColorEditButton(List<ColorLegendItem> activeColorLegendItems)
        {
            var legendItems = activeColorLegendItems.ToArray();

            _content.dataModelColorPickerPopup.TargetMultiple(new []{_content._presetColorContainer, _content._missingColorContainer});
            
            foreach (var item in legendItems)
            {
                item.EditButtonClicked = () =>
                 {
                     if (!InputHandler.CtrlIsPressed)
                     {
                         foreach (var legendItem in _content._missingColorGridLayout.GetActiveLegendItems())
                         {
                             RefreshMissingColorItemIndicator(legendItem, false);
                         }
                     
                         newColorValForMissAttribute.Clear();
                         ClearSelectedItems(false);
                     }
                     if (!newColorValForMissAttribute.ContainsKey(item.GetLabelText()))
                     {
                         newColorValForMissAttribute.Add(item.GetLabelText(), Color.gray);
                         RefreshMissingColorItemIndicator(item, true);
                     }
                     
                     _content.dataModelColorPickerPopup.InitializeComponent(item.GetLabelText(), ColorManager.ColorAttributeName(_selectedAttributeName), default);
                     
                     _content.dataModelColorPickerPopup.SetVisible(true);
                     _content.dataModelColorPickerPopup.ToggleFooterButton(newColorValForMissAttribute.Count <= 1);
                 };
            }
        }
        
        private void RefreshMissingColorItemIndicator(ColorLegendItem item, bool isActive)
        {
            item.IsSelected = isActive;
            item.SetColorLegendButtonActiveIndicator(isActive);
        }
        /// <summary>
        /// Turns the active marker on for every item passed in.
        /// </summary>
        private void ResetColorLegendActiveIndicator(IEnumerable<ColorLegendItem> colorLegendItems)
        {
            foreach (var item in colorLegendItems)
            {
                item.SetColorLegendButtonActiveIndicator(true);
            }
        }
        
        /// <summary>
        /// Moves one value from the missing grid to the front of the preset grid and selects it
        /// with the picker open. A value already preset, compared without regard to case, is left
        /// alone. Removal from the missing list is case-sensitive.
        /// </summary>
        private void RefreshPresetColorLayout(string attributeValueName, RGB rgb)
        {
            if (!_attributeValueWithPresetColor.Contains(attributeValueName, StringComparer.OrdinalIgnoreCase))
            {
                _attributeValueWithPresetColor.InsertFirst(attributeValueName);
                _attributeValueWithNoPresetColor.Remove(attributeValueName);
                _content._missingColorGridLayout.RemoveFromMissingColorGrid(attributeValueName);
                
                // The missing grid lost an item, so its layout is marked for rebuild.
                _content._missingColorGridLayout.GetComponent<FlexVerticalLayout>().SetLayoutDirty();

                var item = _content._presetColorGridLayout.AddToColorGrid(new NamedColor(attributeValueName, rgb.ToUnityColor()), true);
                // When the preset grid returns no item, the value has still moved lists but is not
                // selected.
                if (item != null)
                {
                    //remove edit button listener and add a new one
                    item._editColorButton.onClick.RemoveAllListeners();
                    item._editColorButton.onClick.AddListener(()=> OnColorLegendEditButtonClicked(item));
                    
                    //select item and show popup
                    UpdateSelectedLegendItems(item);
            
                    _content.dataModelColorPickerPopup.InitializeComponent(item.GetLabelText(), ColorManager.ColorAttributeName(_selectedAttributeName), default);
            
                    _content.dataModelColorPickerPopup.SetVisible(true);
                    _content.dataModelColorPickerPopup.ToggleFooterButton(_selectedLegendItems.Count <= 1);
            
                    ResetColorLegendActiveIndicator(_selectedLegendItems);
                }
            }
        }

        /// <summary>
        /// When ticked, the picker switches to Multiple and opens with a blank value, and each
        /// unselected preset item is selected. When unticked, only the picker is hidden, and its
        /// visibility handler then clears the selection.
        /// </summary>
        private void SelectAllPresetLegendItem(bool isOn)
        {
            if (isOn)
            {
                _content.dataModelColorPickerPopup.ColorSelectionType = DataModelColorPicker.SelectionType.Multiple;
                _content.dataModelColorPickerPopup.InitializeComponent(" ", ColorManager.ColorAttributeName(_selectedAttributeName), default);
                
                foreach (var item in _content._presetColorGridLayout.GetActiveLegendItems())
                {
                    if (!item.IsSelected)
                    {
                        item.IsSelected = true; item.SetColorLegendButtonActiveIndicator(true);
                        // IsSelected is set first, but UpdateSelectedLegendItems checks the list
                        // by label, so the item is still added.
                        UpdateSelectedLegendItems(item);
                    }
                }
                
                _content.dataModelColorPickerPopup.ToggleFooterButton(_selectedLegendItems.Count <= 1);
                _content.dataModelColorPickerPopup.SetVisible(true);
                return;
            }
            _content.dataModelColorPickerPopup.SetVisible(false);

        }
        /// <summary>
        /// When ticked, every missing value gets a gray placeholder and an active marker, and the
        /// picker opens for all of them. When unticked, all picks and the selection are cleared.
        /// </summary>
        private void SelectAllMissingLegendItem(bool arg0)
        {
            var attributeValues = _content._missingColorGridLayout.GetActiveLegendItems().Select(item => item.GetLabelText()).ToList();
            if (arg0)
            {
                foreach (var att in attributeValues)
                {
                    if(!newColorValForMissAttribute.ContainsKey(att))
                        newColorValForMissAttribute.Add(att, Color.gray);
                }

                foreach (var item in _content._missingColorGridLayout.GetActiveLegendItems())
                {
                    RefreshMissingColorItemIndicator(item, true);
                }
                _content.dataModelColorPickerPopup.InitializeComponent(" ",
                    ColorManager.ColorAttributeName(_selectedAttributeName), default);
                
                _content.dataModelColorPickerPopup.ToggleFooterButton(newColorValForMissAttribute.Count <= 1);
                _content.dataModelColorPickerPopup.SetVisible(true);
                return;
            }
            
            foreach (var item in _content._missingColorGridLayout.GetActiveLegendItems())
            {
                RefreshMissingColorItemIndicator(item, false);
            }
            
            newColorValForMissAttribute.Clear();
            ClearSelectedItems(false);
        }

        #endregion

        #region Color Legend Button Functionality
        /// <summary>
        /// One random color first decides which picked missing values move to the preset grid. Each
        /// selected item then gets its own random HSV color, stored as a picker color with a new
        /// Guid that replaces any earlier entry. The counter is recounted even when the flag is
        /// false.
        /// </summary>
        private void SetSelectedItemRandomColors(bool setRandomColor)
        {
            if(setRandomColor)
                TransferMissingITemToPreset(UnityEngine.Random.ColorHSV(), true);
            foreach (var legendItem in _selectedLegendItems)
            {
                if (setRandomColor)
                {
                    var customColor = UnityEngine.Random.ColorHSV();
                    legendItem.UpdateColorLegendItemVisual(customColor);
                    
                    if (_tempColorMappingValues.Keys.Contains(legendItem.GetLabelText(), StringComparer.OrdinalIgnoreCase))
                    {
                        _tempColorMappingValues[legendItem.GetLabelText().ToLower()] = new ColorFromColorPicker(Guid.NewGuid(), customColor.ToRgb());
                    }
                    else
                    {
                        _tempColorMappingValues.Add(legendItem.GetLabelText().ToLower(), new ColorFromColorPicker(Guid.NewGuid(), customColor.ToRgb()));
                    }
                    SetSaveButtonInteraction(true);
                }
            }
            var itemCount = _content._presetColorGridLayout.GetActiveLegendItems().Count(activeItem => activeItem.IsEditedIndicatorChanged());
            UpdateSelectedLegendItemCounter(itemCount);
        }

        #endregion

        #region Mapping Layer while editing

        /// <summary>
        /// When the layer already lists this attribute as preset-colored, the method reactivates it
        /// and refetches its values. Otherwise, outside edit mode, it appends the attribute and
        /// applies it to every MapObjectSubLayer of the selected data type. In edit mode with the
        /// attribute not listed, nothing changes.
        /// </summary>
        private void ActivateColorMap()
        {
            //this update color map but the map originally created this override it
            var prevColorMapped = _selectedAttributeLayer.ColorableAttribute.AttributeWithPresetColor.ToList();
            if (prevColorMapped.Contains(_selectedAttributeName))
            {
                _selectedAttributeLayer.ColorableAttribute.ChangeActiveAttribute(_selectedAttributeName, null);

                Singleton<ContentManager>.Instance.GetColorAttributeValues(_selectedAttributeLayer, new[] {_selectedAttributeName});
            }else
            {
                if(!_isOnEditMode)
                {
                    prevColorMapped.Add(_selectedAttributeName);
                    
                    var subLayers = Singleton<LayerManager>.Instance.SubLayers;
                    
                    foreach (var item in subLayers)
                    {
                        if (item.DataType.ToString() == _selectedDataType)
                        if (item is MapObjectSubLayer mapObjectSubLayer)
                        {
                            // For each matching layer, the values are fetched before the preset
                            // list and the active attribute are updated.
                            Singleton<ContentManager>.Instance.GetColorAttributeValues(mapObjectSubLayer,
                                new[] { _selectedAttributeName });

                            mapObjectSubLayer.ColorableAttribute.AttributeWithPresetColor = prevColorMapped.ToArray();
                            mapObjectSubLayer.ColorableAttribute.ChangeActiveAttribute(_selectedAttributeName, null);
                        }
                    }
                }
            }
        }
        #endregion

        #region Clear Modal Layout
        /// <summary>
        /// True means loading is done: the footer and values are shown, and the loader and
        /// interaction blocker are hidden.
        /// </summary>
        private void ToggleLoadingBar(bool isLoaded)
        {
            _content._footerContainer.gameObject.SetActive(isLoaded);
            _content.AttributesValues.SetActive(isLoaded);
            _content.LoadingBar.gameObject.SetActive(!isLoaded);
            _content.DisableInteractions.SetActive(!isLoaded);
        }
        private void ToggleStackView(bool arg0)
        {
            OnToggleStackView?.Invoke(arg0);
        }
        private void ClearAttributeLayout()
        {
            _content._presetColorGridLayout.Clear();
            _content._missingColorGridLayout.Clear();
        }

        /// <summary>
        /// Called on both open and close. While open, it selects the first tab, which requires at
        /// least one tab button. When closed, it hides and clears the grids and hierarchy, forces a
        /// rebuild on the next visit and drops any pending attribute subscription.
        /// </summary>
        private void Clear()
        {
            if (IsOpen.Value)
            {
                SetTabButtonState(_content._tabButton[0].name);
                return;
            }
            _content._presetColorContainer.gameObject.SetActive(false);
            _content._missingColorContainer.gameObject.SetActive(false);
            ClearAttributeLayout();
            _content._hierarchyView.Clear();
            _attributeLayoutGenerated = false;
            // Discards the stored open state of every drawer.
            ColorDataModalServices.Instance.ColorSectionOptionDrawerOpenState = new Dictionary<string, bool>();
            FilterManager.Instance.OnAvailableFilterAttribute -= RefreshAttributeHierarchyLayout;
        }
        /// <summary>
        /// Clears the selection, the active marker and the edited marker on every active item in
        /// both grids.
        /// </summary>
        private void ClearAllColorLegendItem()
        {
            var colorMap = _content._presetColorGridLayout.GetActiveLegendItems();
            if (colorMap != null)
                foreach (var item in colorMap)
                {
                    item.IsSelected = false;
                    item.SetColorLegendButtonActiveIndicator(false);
                    item.ChangeEditedIndicatorColor(false);
                }

            var missingColorMap = _content._missingColorGridLayout.GetActiveLegendItems();
            if (missingColorMap != null)
                foreach (var item in missingColorMap)
                {
                    item.IsSelected = false;
                    item.SetColorLegendButtonActiveIndicator(false);
                    item.ChangeEditedIndicatorColor(false);
                }
        }
        /// <summary>
        /// Removes every onClick listener from both grids' active items before the grids are
        /// rebuilt.
        /// </summary>
        private void UnSubscribeColorLegendItem()
        {
            var colorMap = _content._presetColorGridLayout.GetActiveLegendItems();
            if (colorMap != null)
                foreach (var item in colorMap)
                {
                    item._editColorButton.onClick.RemoveAllListeners();
                }

            var missingColorMap = _content._missingColorGridLayout.GetActiveLegendItems();
            if (missingColorMap != null)
                foreach (var item in missingColorMap)
                {
                    item._editColorButton.onClick.RemoveAllListeners();
                }
        }

        /// <summary>
        /// Hides the deleted tile, then rebuilds its section. If that section is no longer listed,
        /// the rebuild returns early and only the tile is hidden.
        /// </summary>
        private void OnColorRgbDeleted(ColorRGB obj)
        {
            foreach (var item in _content._libraryColorGridLayout.GetActiveLegendItems())
            {
                if (item.ColorRgbContentId.Equals(obj.ContentId))
                {
                    item.gameObject.SetActive(false);
                }
            }

            GenerateLibraryColorGrid(obj.Type);
        }

        private void OnColorRgbUpdated(ColorRGB obj)
        {
            // When a preset mapping uses the color's Type as its attribute name, only that
            // section's grid is rebuilt. Otherwise the section menu is rebuilt in manager order,
            // without the sorting applied when the library tab opens.
            if (ColorManager.PresetColorMappings.FirstOrDefault(item => string.Equals(item.DataAttributeName, obj.Type)) != null)
            {
                GenerateLibraryColorGrid(obj.Type);
                return;
            }
            
            _content._colorLibraryMenuScrollRect.content.GetComponent<OptionsLayout>().InitOptions(ColorManager.ColorRgbSections.Select(s => 
                new LabeledAction(s, () => 
                {
                    GenerateLibraryColorGrid(s);
                })));
        }

        private void SubscribeRgbPopup()
        {
            // Opens the RGB popup blank, in create mode, with an empty id.
            _content.createRgbPopup.InitializeComponents(String.Empty, false, Guid.Empty);
        }
        private void CreateSectionRgbPopup()
        {
            // Prefills the popup with the section matching the library header, ignoring case. If
            // the header is not a section name, this is null.
            var prevActiveText =          ColorManager.ColorRgbSections.FirstOrDefault(item => string.Equals(item, _content._libraryLayoutHeader.text, StringComparison.OrdinalIgnoreCase));
            _content.createRgbPopup.InitializeComponents(prevActiveText,false, Guid.Empty);
        }

        private void UpdateSectionRgbPopup(Guid contentId)
        {
            // Opens the popup in update mode for the given library color id.
            _content.createRgbPopup.InitializeComponents(String.Empty, true, contentId);
        }

        #endregion
    }
}
