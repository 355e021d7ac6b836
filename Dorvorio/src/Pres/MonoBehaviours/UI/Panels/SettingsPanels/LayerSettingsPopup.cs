/*
 * Shows and edits the display settings of one map sub-layer in a popup, and of its sibling layers
 * too while Ctrl is held. SetQuickSettings is the entry point: InitInputValues clears the previous
 * binding, shows only the controls that the layer's geometry type supports, and copies the current
 * settings into them. It then wires each control to one of the public Action fields, and only
 * after that is the sub-layer given the panel through BindQuickSettings. The panel's shared state
 * is the list of bound sub-layers, the pooled attribute items and the control listeners. Clear
 * resets all three whenever the panel hides or is rebuilt. Update polls the Ctrl key into a
 * watchable whose change either binds every sibling or rebuilds the panel for the main layer
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ColorTools = Dorvorio.Pres.Utils.ColorTools;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.LayerPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Newtonsoft.Json;
using AppManager = Dorvorio.Core.Managers.AppManagers;
using Michsky.UI.ModernUIPack;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.SettingsPanels
{
    /// <summary>
    /// Popup for per-layer quick settings whose controls forward user edits through Action fields
    /// to whichever sub-layers are currently bound.
    /// </summary>
    public class LayerSettingsPopup : PopupPanel
    {
        /// <summary>
        /// Prefab for theme/color item
        /// </summary>
        private AttributeItem AttrItemPrefab => UiManager.Instance.UiContainer.Panels.AttributeItemPrefab;

        /// <summary>
        /// Outgoing change notifications, each raised from a control listener wired in
        /// InitInputValues and set to null in ClearEvents, so they must be bound again after every
        /// rebuild.
        /// </summary>
        public Action<bool> OnLabelsVisibleChanged;
        public Action<bool> OnTintToggleChanged;
        public Action<Size> OnLabelSizeChanged;
        public Action<bool> OnUseClustersChanged;
        public Action<Size> OnPointSizeChanged;
        /// <summary>
        /// Carries the point size as a fraction of the slider maximum; for example, slider value 4
        /// with maxValue 10 is sent as 0.4.
        /// </summary>
        public Action<float> OnPointSizeFloatChanged;
        public Action<PolygonRenderType> OnPolygonRenderTypeChanged;
        /// <summary>
        /// Carries thickness in LineObject.WidthRange units, remapped from the slider's own range.
        /// </summary>
        public Action<float> OnLineThicknessChanged;
        public Action<FloatRange> OnLayerRangeChanged;
        public Action<FloatRange> OnLabelRangeChanged;
        public Action<float> OnOpacityChanged;
        public Action<float> OnSaturationChanged;
        private Action<bool> OnUseGradientChanged;
        public Action<ParamValue> OnLayerAttributesChanged;
        public Action OnDeleteClicked;

        /// <summary>
        /// Whether change should also apply on siblings
        /// </summary>
        private readonly BoolWatchable _copyToSiblings = new BoolWatchable();

        /// <summary> All layers that has opened this settings panel </summary>
        private readonly List<SubLayer> _subLayers = new List<SubLayer>();

        /// <summary>
        /// Triggered as first layer in _subLayers
        /// Will be used to copy settings to other siblings layers when _copyToSiblings == true
        /// </summary>
        private LayerController _currentMainUser;
        
        /// <summary>
        /// Pool for theme/color items
        /// </summary>
        private Pool<AttributeItem> _attributeItemPool;

        /// <summary>
        /// All theme/color items
        /// </summary>
        private readonly Dictionary<string, AttributeItem> _attributeItems = new Dictionary<string, AttributeItem>();

        /// <summary>
        /// Scene references assigned in the inspector.
        /// </summary>
        [Space]
        [Header("Labels")]
        [SerializeField] private Toggle _labelsToggle;
        /// <summary>
        /// The group's integer value is cast to and from Size, so the button order in
        /// _labelSizeButtons must follow the Size enum order.
        /// </summary>
        [SerializeField] private RadioButtonGroup _labelSizeRadioGroup;
        [SerializeField] private Button[] _labelSizeButtons;

        [Header("Point exclusive")]
        [SerializeField] private Toggle _clusterToggle;
        [SerializeField] private TMP_Text _pointSizeLabel;
        /// <summary>
        /// Same index-to-Size cast as the label size group, using the order of _pointSizeButtons.
        /// </summary>
        [SerializeField] private RadioButtonGroup _pointSizeRadioGroup;
        [SerializeField] private Slider _pointSizeSlider;
        [SerializeField] private Button[] _pointSizeButtons;

        [Header("Line and polygon exclusive")]
        [SerializeField] private TMP_Text _polygonRenderLabel;
        /// <summary>
        /// Its index is cast to PolygonRenderType, so Init passes fill, outline, fill-and-outline
        /// in enum order.
        /// </summary>
        [SerializeField] private RadioButtonGroup _polygonRenderRadioGroup;
        [SerializeField] private Button _fillButton;
        [SerializeField] private Button _outlineButton;
        [SerializeField] private Button _fillAndOutlineButton;
        [SerializeField] private TMP_Text _lineThicknessLabel;
        [SerializeField] private Slider _lineThicknessSlider;

        [Header("Zoom ranges")]
        [SerializeField] private RangeSlider _layerRangeSlider;
        [SerializeField] private RangeSlider _labelRangeSlider;

        [Header("Attributes")]
        [SerializeField] private Slider _opacitySlider;
        [SerializeField] private Slider _saturationSlider;
        [SerializeField] private Toggle _gradientToggle;
        [SerializeField] private Toggle _tintToggle;
        [SerializeField] private RectTransform _attributeContainer;
        /// <summary>
        /// Parent of the pooled attribute items; its scroll rect is resized to fit the item count.
        /// </summary>
        [SerializeField] private RectTransform _paletteListContainer;
        [SerializeField] private ScrollRect _scrollRectPaletteListContainer;

        [Header("Other")]
        [SerializeField] private Button _heatmapButton;
        [SerializeField] private Button _exportButton;
        [SerializeField] private Button _deleteButton;
        
        [Header("Parameters")] 
        [SerializeField] private PopupPanel _paramPopup;
        [SerializeField] private SearchableDropdown _dropdown;
        [SerializeField] private UIManagerProgressBarLoop _paramsDropdownLoadingBar;
        /// <summary>
        /// Selected dropdown option, sent as the parameter of a "Licensees" attribute change; reset
        /// to empty by SetQuickSettings.
        /// </summary>
        private string _attributeParams;
        /// <summary>
        /// Inspector height of the palette scroll view, read once in Init and used as the cap when
        /// resizing.
        /// </summary>
        private float maxScrollViewHeight = 0;
        /// <summary>
        /// Height of one attribute item, multiplied by the attribute count to size the scroll view.
        /// </summary>
        private float attributeHeight = 0;
        /// <summary>
        /// ClearEvents never removes the range slider handlers, so this flag keeps them from being
        /// added again on every rebuild.
        /// </summary>
        private bool _rangeSlidersHooked;

        [Header("Stylables")]
        [SerializeField] private List<TextMeshProUGUI> _textTmpElements;

        /// <summary>
        /// Whether attribute parameters are loading in or not
        /// </summary>
        private readonly BoolWatchable _isLoadingAttrParams = new BoolWatchable();
        private string LicenseOverrideAttribute => "Licencee with override";
        
        /// <summary>
        /// Builds the item pool, configures the sliders, radio groups and parameter popup, hooks
        /// the watchables, then hides the panel.
        /// </summary>
        public override void Init()
        {
            PreferredAlignment = Alignment.Right;
            SmartPositionOnUpdate = true;

            // Items are created as children of the palette list container, and the third callback
            // deactivates an item's GameObject.
            _attributeItemPool = new Pool<AttributeItem>(() =>
                    Instantiate(AttrItemPrefab, _paletteListContainer),
                a => { },
                a => a.gameObject.SetActive(false)
            );

            foreach (var range in new[] {_layerRangeSlider, _labelRangeSlider})
            {
                // Integer zoom values with visible handle labels.
                range.Init(DefaultMapLayerSettings.FullZoomRange);
                range.UseFloatValues = false;
                range.SetHandleValueHidden(false);
            }
            
            _labelSizeRadioGroup.Init(_labelSizeButtons);
            _pointSizeRadioGroup.Init(_pointSizeButtons);
            _polygonRenderRadioGroup.Init(new[] {_fillButton, _outlineButton, _fillAndOutlineButton});
            
            // While shown, the parameter popup is registered as this panel's child popup and
            // released again on hide.
            _paramPopup.ShowDelay = 0.1f;
            _paramPopup.PreferredAlignment = PreferredAlignment;
            _paramPopup.InitContent(_dropdown.RectTr);
            _paramPopup.OnShow += () => SetChildPopup(_paramPopup);
            _paramPopup.OnHide += ClearChildPopup;
            // Loading state drives dropdown interactivity; the direct call leaves the dropdown
            // disabled because _dropdownInited is still false.
            _isLoadingAttrParams.OnChanged += SetAttributesParamsLoading;
            SetAttributesParamsLoading(false);
            
            // Hiding the panel unbinds every sub-layer through Clear.
            WIsVisible.OnChanged += OnVisibleChanged;
            _copyToSiblings.OnChanged += SetCopyToSiblings;
            // Read before any InitInputValues call resizes the scroll view, so it keeps the
            // inspector height.
            maxScrollViewHeight = _scrollRectPaletteListContainer.GetComponent<RectTransform>().sizeDelta.y; 
            attributeHeight = AttrItemPrefab.gameObject.GetComponent<RectTransform>().sizeDelta.y;
            // Starts hidden without animation; the second argument is passed as false.
            SetVisible(false, false);
        }
        
        protected override void SetThemeInherited(IUiStyle style)
        {
            // Apply styling to Tmp texts
            foreach (var text in _textTmpElements)
            {
                ComponentStyling.StyleTextCustomSize(text, (int) text.fontSize);
            }
            foreach (var range in new[] {_labelRangeSlider, _layerRangeSlider})
            {
                ComponentStyling.StyleRangeSlider(range, style);
                // Children 1 and 2 of the slider's parent must be Images, tinted as icons.
                range.transform.parent.GetChild(1).GetComponent<Image>().color = style.IconColor;
                range.transform.parent.GetChild(2).GetComponent<Image>().color = style.IconColor;
            }
            ComponentStyling.StyleScrollRect(_scrollRectPaletteListContainer, style);
            _labelSizeRadioGroup.SetTheme(style);
            _pointSizeRadioGroup.SetTheme(style);
            ComponentStyling.StyleSlider(_pointSizeSlider, style);
            _polygonRenderRadioGroup.SetTheme(style);
            ComponentStyling.StyleSlider(_lineThicknessSlider, style);
            ComponentStyling.StyleSlider(_opacitySlider, style);
            ComponentStyling.StyleSlider(_saturationSlider, style);
            ComponentStyling.StyleSelectable(_heatmapButton, style);
            ComponentStyling.StyleSelectable(_exportButton, style);
            ComponentStyling.StyleSelectable(_deleteButton, style);
            _dropdown.SetTheme(style);
            ComponentStyling.StyleProgressBarSubtile(_paramsDropdownLoadingBar, style);
            // The tint toggle's checkmark Image sits at child 0 of child 0, and its label at child
            // 1.
            _tintToggle.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = style.UiIcons.CheckboxChecked;
            ComponentStyling.StyleText(_tintToggle.transform.GetChild(1).GetComponent<TMP_Text>());
        }

        /// <summary>
        /// Sets every bound sub-layer's IsUsingSettings to the visibility; on hide, also clears all
        /// bindings and listeners.
        /// </summary>
        private void OnVisibleChanged(bool isVisible)
        {
            if (_subLayers.Any())
                _subLayers.ForEach(c => c.IsUsingSettings.Value = isVisible);
            if (!isVisible)
                Clear();
        }

        /// <summary>
        /// Ignored while the panel is being dragged, so the binding does not change mid-drag.
        /// </summary>
        public void SetQuickSettings(LayerController controller)
        {
            if (IsDragged) return;

            _attributeParams = string.Empty;
            // Removes UI selection so no previous control keeps focus.
            EventSystem.current.SetSelectedGameObject(null);
            _currentMainUser = controller;
            // Must run before BindQuickSettings, because Clear inside it nulls the Action fields
            // the sub-layer subscribes to.
            InitInputValues(_currentMainUser.SubLayer);
            _currentMainUser.SubLayer.BindQuickSettings(this);
        }

        /// <summary>
        /// Rebuilds the panel for a single layer: it resets the state, toggles the controls that
        /// apply, sets their values, then attaches the listeners.
        /// </summary>
        private void InitInputValues(SubLayer layer)
        {
            Clear();
             _subLayers.Add(layer);
            // When hidden, IsUsingSettings is set later by OnVisibleChanged once the panel shows.
            if (IsVisible) layer.IsUsingSettings.Value = true;

            // Available settings depend only on the layer's geometry type.
            var availableSettings = DataTypeExtensions.AvailableSettings(layer.DataType.GeoType());
            var settings = layer.Settings;
            _deleteButton.gameObject.SetActive(layer.IsEditable);
            // Delete is shown and wired only for editable layers.
            if (layer.IsEditable)
                _deleteButton.onClick.AddListener(() => OnDeleteClicked?.Invoke());
            _exportButton.onClick.AddListener(() => AppManager.Singleton<ContentManager>.Instance.ExportLayerFullFileBrowser(layer));
            _heatmapButton.gameObject.SetActive(false);

            var visual = availableSettings.HasGraphics;

            _labelsToggle.transform.parent.gameObject.SetActive(visual);
            _labelRangeSlider.transform.parent.gameObject.SetActive(visual);
            _labelRangeSlider.transform.parent.gameObject.SetActive(visual);
            // Cluster toggle needs both the global cluster flag and point geometry.
            _clusterToggle.gameObject.SetActive(ClusterRenderer.ClustersOn && availableSettings.HasPoints);
            _pointSizeRadioGroup.RectTr.parent.gameObject.SetActive(availableSettings.HasPoints);
            // Thickness applies to lines and polygons and also to points; the label and its parent
            // follow the slider's active state.
            _lineThicknessSlider.gameObject.SetActive(availableSettings.HasLines || availableSettings.HasPolygons || availableSettings.HasPoints);
            _lineThicknessLabel.gameObject.SetActive(_lineThicknessSlider.gameObject.activeSelf);
            _lineThicknessLabel.transform.parent.gameObject.SetActive(_lineThicknessSlider.gameObject.activeSelf);
            // Render type choice is shown for polygons and points.
            _polygonRenderRadioGroup.gameObject.SetActive(availableSettings.HasPolygons || availableSettings.HasPoints);
            _polygonRenderLabel.gameObject.SetActive(_polygonRenderRadioGroup.gameObject.activeSelf);
            _polygonRenderLabel.transform.parent.gameObject.SetActive(_polygonRenderRadioGroup.gameObject.activeSelf);

            // Attribute controls appear only for map-object layers that have colorable attributes
            // and graphics; the tint sub-settings decide which sliders show.
            if (layer is MapObjectSubLayer mapObjectSubLayer && mapObjectSubLayer.ColorableAttribute.HasAttributes && visual)
            {
                _attributeContainer.gameObject.SetActive(true);
                _opacitySlider.transform.parent.gameObject.SetActive(availableSettings.Tint.AllowOpacity);
                _saturationSlider.transform.parent.gameObject.SetActive(availableSettings.Tint.AllowSaturation);
                _tintToggle.gameObject.SetActive(availableSettings.Tint.Any);
            }
            else
            {
                _attributeContainer.gameObject.SetActive(false);
            }

            #region SetInputValues

            // Each value is set before its listener is added, so setting the initial value does
            // not fire the new handler.
            if (visual)
            {
                _labelsToggle.isOn = settings.LabelSettings.IsEnabled;
                _labelsToggle.onValueChanged.AddListener(visible => OnLabelsVisibleChanged?.Invoke(visible));

                _labelSizeRadioGroup.Value = (int) settings.LabelSettings.Size;
                _labelSizeRadioGroup.OnValueChanged += index => OnLabelSizeChanged?.Invoke((Size) index);

                _layerRangeSlider.SetCurrentValue(settings.ZoomRange);
                _labelRangeSlider.SetCurrentValue(settings.LabelSettings.ZoomRange);
                // Handlers forward through the Action fields, which are read when invoked, so
                // adding them once is enough across rebuilds.
                if (!_rangeSlidersHooked)
                {
                    _rangeSlidersHooked = true;
                    _layerRangeSlider.OnValueChange += range => OnLayerRangeChanged?.Invoke(range);
                    _labelRangeSlider.OnValueChange += range => OnLabelRangeChanged?.Invoke(range);
                }

                if (availableSettings.HasPoints)
                {
                    _clusterToggle.isOn = settings.UseClusters;
                    _clusterToggle.onValueChanged.AddListener(on => OnUseClustersChanged?.Invoke(on));

                    _pointSizeRadioGroup.Value = (int) settings.PointSize;
                    _pointSizeRadioGroup.OnValueChanged += index => OnPointSizeChanged?.Invoke((Size) index);

                    // Stored value is a fraction; for example, 0.5 with maxValue 20 puts the
                    // slider at 10, and the listener divides back.
                    _pointSizeSlider.value = settings.PointSizeFloat * _pointSizeSlider.maxValue;
                    _pointSizeSlider.onValueChanged.AddListener(size =>
                        OnPointSizeFloatChanged?.Invoke(size / _pointSizeSlider.maxValue));
                }

                if (availableSettings.HasLines || availableSettings.HasPolygons || availableSettings.HasPoints)
                {
                    // Converts stored thickness into slider space; if WidthRange were 1 to 5 and
                    // the slider 0 to 1, thickness 3 would show as 0.5.
                    _lineThicknessSlider.value = FloatRange.RemapValue(LineObject.WidthRange,
                        _lineThicknessSlider.Range(), settings.LineThickness);
                    _lineThicknessSlider.onValueChanged.AddListener(value =>
                    {
                        // Inverse remap, from slider space back to LineObject.WidthRange, before
                        // notifying.
                        OnLineThicknessChanged?.Invoke(FloatRange.RemapValue(Utils.GameObjectExtensions.Range(_lineThicknessSlider), LineObject.WidthRange, value));
                    });
                }

                if (availableSettings.HasPolygons || availableSettings.HasPoints)
                {
                    // Thickness is editable only when an outline is drawn (Outline or
                    // FillAndOutline); this is set before the value and updated again on each
                    // change.
                    SetPolygonRenderSettingsInteractable(settings.PolygonRenderType);
                    _polygonRenderRadioGroup.Value = (int) settings.PolygonRenderType;
                    _polygonRenderRadioGroup.OnValueChanged += index =>
                    {
                        var type = (PolygonRenderType) index;
                        SetPolygonRenderSettingsInteractable(type);
                        OnPolygonRenderTypeChanged?.Invoke(type);
                    };
                }

                _tintToggle.isOn = layer.Settings.WatchableTintEnabled.Value;
                _tintToggle.onValueChanged.AddListener(visible => OnTintToggleChanged?.Invoke(visible));

                // Opacity and saturation are scaled by the slider maximum the same way as the
                // point size.
                _opacitySlider.value = settings.Opacity * _opacitySlider.maxValue;
                _opacitySlider.onValueChanged.AddListener(opacity =>
                    OnOpacityChanged?.Invoke(opacity / _opacitySlider.maxValue));

                _saturationSlider.value = settings.Saturation * _saturationSlider.maxValue;
                _saturationSlider.onValueChanged.AddListener(sat =>
                    OnSaturationChanged?.Invoke(sat / _saturationSlider.maxValue));
               
            }

            // Parameter popup triggers are dropped and the popup hidden, because SetAttributes
            // re-adds the licensee trigger.
            _paramPopup.ClearAllTriggers();
            _paramPopup.HideImmediate();
            if (availableSettings.HasAttributes)
            {
                if (layer is MapObjectSubLayer mapObLayer)
                {
                    // Wraps the active attribute name, builds the attribute items, and then fills
                    // the licensee list synchronously, which sets loading back to false.
                    var param = new ParamValue(mapObLayer.ColorableAttribute.ActiveAttribute.Value);
                    SetAttributes(param);
                    _isLoadingAttrParams.Value = true;
                   SetLicenseeList(mapObLayer);

                }
            }

            // Sizes the scroll view to fit the items, up to the captured maximum; for example, 4
            // keys at 30 each give 120 when the cap is 300, and 12 keys are held at 300.
            if (layer is MapObjectSubLayer mapLayer && mapLayer.ColorableAttribute.HasAttributes && mapLayer.ColorableAttribute.AttributeWithPresetColor != null)
            {
                // Counts every key in AttributeWithPresetColor, including keys that SetAttributes
                // merges or skips.
                float height = mapLayer.ColorableAttribute.AttributeWithPresetColor.Length * attributeHeight;
                if (height < maxScrollViewHeight)
                    _scrollRectPaletteListContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(_scrollRectPaletteListContainer.GetComponent<RectTransform>().sizeDelta.x, height);
                else
                    _scrollRectPaletteListContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(_scrollRectPaletteListContainer.GetComponent<RectTransform>().sizeDelta.x, maxScrollViewHeight);
            }
            #endregion

            // Shared by the initial setup and the radio group handler.
            void SetPolygonRenderSettingsInteractable(PolygonRenderType type)
            {
                _lineThicknessSlider.interactable = type == PolygonRenderType.Outline || type == PolygonRenderType.FillAndOutline;
            }
        }

        /// <summary>
        /// Fills the dropdown, replaces its handlers, then marks it ready and ends the loading
        /// state.
        /// </summary>
        private void SetLicenseeList(MapObjectSubLayer mapObjectSubLayer)
        {
            SetLicenseesDropDown(mapObjectSubLayer);
            _dropdown.ClearEvents();
            // A selection stores the chosen option and applies "Licensees" with it to every bound
            // layer.
            _dropdown.OnValueChanged += valueIndex => {
                var value = _dropdown.Options[valueIndex];
                _attributeParams = value;
                TriggerAttributesChange("Licensees", true);
            };
            _dropdownInited = true;
            _isLoadingAttrParams.Value = false;
            // Applies the loading state directly, in addition to the watchable's change handler.
            SetAttributesParamsLoading((bool)_isLoadingAttrParams);
        }
        
        /// <summary>
        /// Looks up the advanced filter matching the layer's content type and data type, then takes
        /// its "Licensees" attribute; with no match, the dropdown is left unchanged.
        /// </summary>
        private void SetLicenseesDropDown(MapObjectSubLayer mapObjectSubLayer)
        {
        var parentFilter = FilterManager.Instance.AdvancedFilterAttributes
            .FirstOrDefault(x => x.FilterContentType == mapObjectSubLayer.ContentType && x.FilterDataType == mapObjectSubLayer.DataType.ToString())
            ?.Attributes
            .FirstOrDefault(x => x.Name == "Licensees");

        if (parentFilter is null) return;

        var value = GetDropDownValue(parentFilter);
        // Options are sorted, with "All Companies" inserted at index 0 and selected.
        var excludeAll = value.Any() ? value.OrderBy(c => c).ToList() : new List<string>();
        excludeAll.Insert(0, "All Companies");
        _dropdown.SetOptions(excludeAll, 0);
        }

        /// <summary>
        /// Parses the attribute value as JSON, a list of objects whose first entry holds a "Value"
        /// array. It returns the distinct non-blank entries in their first-seen order; for example,
        /// ["B","A","B"," "] gives ["B","A"].
        /// </summary>
        private List<string> GetDropDownValue(FilterAttribute licenseeAttributeValue)
        {
            var allParams = new List<string>();
            if(licenseeAttributeValue is null)
            {
                return allParams;
            }
            var comparision = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(licenseeAttributeValue.Value.ToString());
            var value = (Newtonsoft.Json.Linq.JArray)comparision[0]["Value"];
            foreach (var item in value)
            {
                if (!allParams.Contains(item.ToString()) && !string.IsNullOrWhiteSpace(item.ToString()))
                {
                    allParams.Add(item.ToString());
                }
            }
            return allParams;
        }
        /// <summary>
        /// Creates one pooled item per colored attribute key, showing its color section as a
        /// two-color gradient, and marks the active one.
        /// </summary>
        private void SetAttributes(ParamValue activeAttribute)
        {
            var customMapSubLayer = _currentMainUser.SubLayer as MapObjectSubLayer;
            Color[] gradient = new Color[] { Color.gray, Color.gray };
            if (customMapSubLayer == null)
                return;
            if (customMapSubLayer.ColorableAttribute.AttributeWithPresetColor == null)
                return;

            foreach (var key in customMapSubLayer.ColorableAttribute.AttributeWithPresetColor)
            {
                // Maps the key to its color section name, and skips keys whose section is absent
                // (compared case-insensitively).
                var colorSectionName = AppManager.Singleton<ColorManager>.Instance.ColorAttributeName(key);

                if (!AppManager.Singleton<ColorManager>.Instance.ColorSections.Contains(colorSectionName, StringComparer.OrdinalIgnoreCase))
                    continue;

                var colorSection = AppManager.Singleton<ColorManager>.Instance.GetSectionColors(colorSectionName);
                // The gradient runs from the section's first color to its last.
                gradient = new[] { colorSection.First().ToUnityColor(), colorSection.Last().ToUnityColor() };

                var attributeName = key;
                // Every key containing "theme" shares one "Theme" item, and only the first such
                // key creates it. The item is stored and looked up under attributeName.
                if (key.Contains("theme"))
                    attributeName = "Theme";
                if (!_attributeItems.ContainsKey(attributeName))
                {
                    // The "Licensees" key gets the label "Licensee" and a parameter trigger.
                    bool isLicensees = key == "Licensees";
                    string attrName = isLicensees ? "Licensee" : attributeName;
                    // The item starts highlighted when its name equals the layer's active
                    // attribute.
                    var item = _attributeItemPool.Get().Init(attrName, gradient[0], gradient[1], attributeName == customMapSubLayer.ColorableAttribute.ActiveAttribute.Value, isLicensees);
                    _attributeItems.Add(attributeName, item);
                    // Clicks change the attribute without parameters; for "Licensees" this is
                    // ignored, so only a dropdown choice applies it.
                    item.OnClick = () => TriggerAttributesChange(attributeName, false);

                    if (isLicensees)
                    {
                        _paramPopup.AddTrigger(item.ParamTrigger);
                        // Preselects the dropdown with the first parameter of the active
                        // attribute, if there is one.
                        _dropdown.TrySetValue(activeAttribute.Params?.FirstOrDefault(), true);
                    }
                }
            }
        }

        /// <summary>
        /// Applies an attribute change to every bound sub-layer, meaning the main layer plus its
        /// siblings while copying.
        /// </summary>
        private void TriggerAttributesChange(string attributeName, bool useParams)
        {
            // Only trigger when using params
            if (attributeName == "Licensees" && !useParams) return;

            // Layers that are not map-object layers, or have no colorable attribute, are skipped.
            foreach (var subLayer in _subLayers)
            {
                if (subLayer is MapObjectSubLayer layer && layer.ColorableAttribute != null)
                    layer.ColorableAttribute.ChangeActiveAttribute(attributeName, useParams ? _attributeParams : null);
            }
        }

        /// <summary>
        /// Returns the items to the pool, drops all listeners, then releases each sub-layer's
        /// in-use flag before forgetting it.
        /// </summary>
        private void Clear()
        {
            ClearAttributes();
            ClearEvents();
            _subLayers.ForEach(l => l.IsUsingSettings.Value = false);
            _subLayers.Clear();
        }
        
        /// <summary>
        /// Reset stuff
        /// </summary>
        private void ClearAttributes()
        {
            // Returns every item to the pool and clears the static highlight, so no returned item
            // stays marked active.
            if (_attributeItems != null)
            {
                foreach (var item in _attributeItems.Values)
                    _attributeItemPool.Return(item);

                // Reset attr item highlight
                AttributeItem.ActiveItem = null;

                _attributeItems?.Clear();
            }
        }

        /// <summary>
        /// Removes the control listeners and Action bindings; the range slider handlers stay
        /// attached under _rangeSlidersHooked.
        /// </summary>
        private void ClearEvents()
        {
            _labelSizeRadioGroup.OnValueChanged = null;
            _pointSizeRadioGroup.OnValueChanged = null;
            _polygonRenderRadioGroup.OnValueChanged = null;
            _pointSizeSlider.onValueChanged.RemoveAllListeners();
            _opacitySlider.onValueChanged.RemoveAllListeners();
            _saturationSlider.onValueChanged.RemoveAllListeners();
            _deleteButton.onClick.RemoveAllListeners();
            _exportButton.onClick.RemoveAllListeners();
            _heatmapButton.onClick.RemoveAllListeners();
            _labelsToggle.onValueChanged.RemoveAllListeners();
            _clusterToggle.onValueChanged.RemoveAllListeners();
            _tintToggle.onValueChanged.RemoveAllListeners();
            _lineThicknessSlider.onValueChanged.RemoveAllListeners();
            OnTintToggleChanged = null;
            OnLabelsVisibleChanged = null;
            OnUseClustersChanged = null;
            OnPointSizeChanged = null;
            OnPointSizeFloatChanged = null;
            OnPolygonRenderTypeChanged = null;
            OnLineThicknessChanged = null;
            OnLayerRangeChanged = null;
            OnLabelRangeChanged = null;
            OnOpacityChanged = null;
            OnSaturationChanged = null;
            OnUseGradientChanged = null;
            OnLabelSizeChanged = null;
            OnLayerAttributesChanged = null;
            OnDeleteClicked = null;
            _dropdown.OnValueChanged = null;
        }

        /// <summary>
        /// Polls Ctrl every frame while the panel is visible, bound and not hiding; changes reach
        /// SetCopyToSiblings through the watchable.
        /// </summary>
        [UsedImplicitly]
        private void Update()
        {
            if (InputHandler.Input == null) return;
            if (!_currentMainUser || !IsVisible || HideTimerActive) return;
            _copyToSiblings.Value = (bool) InputHandler.CtrlIsPressed;
        }

        bool _dropdownInited = false;
        private void SetAttributesParamsLoading(bool isLoading)
        {
            // The dropdown is usable only after its list has been built and while nothing is
            // loading.
            _dropdown.IsInteractable = !isLoading && _dropdownInited;
            _paramsDropdownLoadingBar.gameObject.SetActive(isLoading);
        }

        /// <summary>
        /// Siblings are the parent's other child layers; with no parent or no siblings, nothing
        /// happens.
        /// </summary>
        private void SetCopyToSiblings(bool copy)
        {
            if (_currentMainUser.SubLayer.Parent?.ChildLayers?.Where(l => l != _currentMainUser.SubLayer)?.ToArray()
            is SubLayer[] siblings && siblings.Any())
            {
                if (copy)
                {
                    // Each sibling binds to the panel, joins the bound list and is marked in use,
                    // so later changes reach it too.
                    foreach (var sibling in siblings)
                    {
                        sibling.BindQuickSettings(this);
                        _subLayers.Add(sibling);
                        sibling.IsUsingSettings.Value = true;
                    }
                }
                else
                    SetQuickSettings(_currentMainUser);
            }
        }
    }
}
