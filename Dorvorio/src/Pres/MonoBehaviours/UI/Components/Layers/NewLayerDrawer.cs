/*
 * A collapsible drawer form that creates either a new data source or a new sub-layer inside an
 * existing data source. InitDataSource or InitSubLayer stores the settings, picks the mode and
 * starts a fresh model. BaseInit runs only once and wires tabbing, the input listeners and the
 * create button; the listeners write into whichever model the current mode uses. The model's
 * validity watchable enables and disables the create button. On a successful create, the model is
 * handed to OnCreateDataSource or OnCreateSubLayer and replaced by a new one. Only sub-layer mode
 * shows the data type dropdown, which is filled from the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public class NewLayerDrawer : DrawerRect
    {
        [Space]
        [SerializeField] private Image _drawerOutline;

        [SerializeField] private RectTransform _drawContentLayout;

        [Space]
        [SerializeField] private LabeledElement _labeledNameInput;
        [SerializeField] private LabeledElement _labeledDescriptionInput;
        [SerializeField] private LabeledElement _labeledDataTypeInput;
        [Space]
        [SerializeField] private Button _createButton;

        [Header("Sprites")]
        [SerializeField] private Sprite _plusSprite;

        private LayersLayout.Settings _inputSettings;
        /// <summary>
        /// Input buttons keyed by sub-layer model; SetTheme restyles each one, and
        /// ClearHierarchyAndEvents returns them to _inputPool in data source mode.
        /// </summary>
        private readonly Dictionary<NewSubLayerModel, LayerInputButton> _newSubLayers = new Dictionary<NewSubLayerModel, LayerInputButton>();
        /// <summary>
        /// True in data source mode, false in sub-layer mode; the input listeners read it at the
        /// moment of each edit.
        /// </summary>
        private bool _isMainLayer;
        private Pool<LayerInputButton> _inputPool;

        private NewDataSourceModel _dataSourceModel;
        public Action<NewDataSourceModel> OnCreateDataSource;

        private IEditableDataSource _dataSource;
        private NewSubLayerModel _subLayerModel;
        public Action<NewSubLayerModel> OnCreateSubLayer;

        private bool _baseInitialized;

        /// <summary>
        /// The guard flag keeps listeners and the theme subscription from being added again when
        /// the drawer is re-initialized in either mode.
        /// </summary>
        private void BaseInit()
        {
            if (_baseInitialized) return;

            var tabber = gameObject.EnsureComponent<SelectableTabber>();
            tabber.InitTabbing(_labeledNameInput.InputFieldTmp, _labeledDescriptionInput.InputFieldTmp, _labeledDataTypeInput.DropdownTmp);
            tabber.OnSubmit = CreateClicked;
            // On a manual open, focus goes to the name field unless the user already has a field
            // selected.
            OnOpenedManually += () =>
            {
                if (tabber.AnySelected) return;
                _labeledNameInput.InputFieldTmp.Select();
            };
            // The header text set here is overwritten by Init for the chosen mode.
            Init("New layer", _drawContentLayout, _plusSprite);

            _labeledNameInput.InputFieldTmp.onValueChanged.AddListener(n =>
            {
                if (_isMainLayer)
                    _dataSourceModel.Name.Value = n;
                else
                    _subLayerModel.Name.Value = n;
            });
            _labeledDescriptionInput.InputFieldTmp.onValueChanged.AddListener(d =>
            {
                if (_isMainLayer)
                    _dataSourceModel.Description.Value = d;
                else
                    _subLayerModel.Description.Value = d;
            });
            _labeledDataTypeInput.DropdownTmp.onValueChanged.AddListener(index =>
            {
                // In data source mode there may be no sub-layer model yet. The index maps into
                // AvailableDataTypes, whose order matches the options built in InitSettings.
                if (_subLayerModel == null) return;
                var dataType = _inputSettings.AvailableDataTypes[index];
                _subLayerModel.DataType.Value = dataType;
            });

            _createButton.onClick.AddListener(CreateClicked);

            _baseInitialized = true;
            SetTheme(ApplicationSettings.Theme.UiStyle);
            ApplicationSettings.OnSetTheme += theme => SetTheme(theme.UiStyle);

            // Shared by the tabber's submit and the create button, so Enter and a click take the
            // same path.
            void CreateClicked()
            {
                if (_isMainLayer)
                {
                    // The whitespace test is needed because the validity flag only rejects null or
                    // empty names. The drawer stays open after creating a data source, but closes
                    // after creating a sub-layer.
                    if (_dataSourceModel.Name.Value.IsNullOrWhitespace() || !_dataSourceModel.IsValidByNameAndDescription.Value) return;
                    OnCreateDataSource?.Invoke(_dataSourceModel);
                    DataSourceReset();
                }
                else
                {
                    // In sub-layer mode only the whitespace test gates submission here; the
                    // model's IsValid drives only the button's interactable state.
                    if (_subLayerModel.Name.Value.IsNullOrWhitespace()) return;
                    OnCreateSubLayer?.Invoke(_subLayerModel);
                    SubLayerReset();
                    Close();
                }
            }
        }

        public NewLayerDrawer InitDataSource(LayersLayout.Settings settings)
        {
            _inputSettings = settings;
            // Init runs before the reset so _isMainLayer and the settings are in place when the
            // new model is built.
            Init(settings, true);
            DataSourceReset();
            return this;
        }

        public NewLayerDrawer InitSubLayer(LayersLayout.Settings settings, IEditableDataSource dataSource)
        {
            _inputSettings = settings;
            _dataSource = dataSource;
            Init(settings, false);
            // SubLayerReset reads the dropdown's value, so the dropdown must first be filled by
            // InitSettings, which Init calls.
            SubLayerReset();
            return this;
        }

        private void Init(LayersLayout.Settings settings, bool isMainLayer)
        {
            BaseInit();
            Header.Label.text = isMainLayer ? "New Data source" : "New layer";
            _isMainLayer = isMainLayer;

            InitSettings(settings);

            // The content background is shown only in sub-layer mode.
            _drawContentLayout.GetComponent<Image>().enabled = !isMainLayer;
            _labeledDescriptionInput.gameObject.SetActive(true);
            _labeledDataTypeInput.gameObject.SetActive(!isMainLayer);

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void InitSettings(LayersLayout.Settings settings)
        {
            _inputSettings = settings;

            if (!_isMainLayer)
            {
                var typeNames = settings.AvailableDataTypes.Select(d => d.Name()).ToArray();
                //Populate dropdown
                _labeledDataTypeInput.DropdownTmp.SetOptions(typeNames);
                _labeledDataTypeInput.DropdownTmp.interactable = !settings.RestrictDataTypeSelection;
                //Get the index of the restricted/lastly-selected data type
                var typeIndex = _labeledDataTypeInput.DropdownTmp.value;
                if (settings.RestrictDataTypeSelection)
                {
                    // IndexOf gives -1 if the restricted type is not among the available types.
                    typeIndex = Array.IndexOf(settings.AvailableDataTypes, settings.RestrictedDataType);
                }
                else if (_dataSource != null && _dataSource.SubLayerCount > 0)
                {
                    // Matches by display name against the type of the source's last sub-layer,
                    // falling back to 0. For example, with types named A, B and C and a last
                    // sub-layer of type C, the index becomes 2.
                    var type = _dataSource.SubLayers.Last().DataTypeInfo.Type;
                    var index = 0;
                    for (var i = 0; i < typeNames.Length; i++)
                    {
                        if (typeNames[i] == type.Name())
                        {
                            index = i;
                            break;
                        }
                    }
                    typeIndex = index;
                }
                // Assigning the value fires onValueChanged when it differs, which updates the
                // current sub-layer model's DataType through the listener in BaseInit.
                _labeledDataTypeInput.DropdownTmp.value = typeIndex;
            }
        }

        public void SetTheme(IUiStyle style)
        {
            base.SetTheme(style);
            _drawerOutline.color = style.UiMedium;
            // As the first sibling, the outline is drawn behind the drawer's other children.
            _drawerOutline.transform.SetAsFirstSibling();
            _drawContentLayout.GetComponent<Image>().color = style.UiMedium;
            _labeledNameInput.SetTheme(style);
            _labeledDescriptionInput.SetTheme(style);
            _labeledDataTypeInput.SetTheme(style);
            _createButton.StyleSelectable(style);
            foreach (var inputButton in _newSubLayers.Values)
                inputButton.SetTheme(style);
        }

        private void DataSourceReset()
        {
            _dataSourceModel = new NewDataSourceModel();

            // Clearing the fields can push empty strings into the new model through the input
            // listeners. The flag and the button are then forced off explicitly, because no change
            // event may have fired.
            ClearInput();

            _dataSourceModel.IsValidByNameAndDescription.Value = false;
            // Subscribed after the forced false, so only later validation results toggle the
            // button.
            _dataSourceModel.IsValidByNameAndDescription.OnChanged += v => _createButton.interactable = v;
            _createButton.interactable = false;
        }

        private void SubLayerReset()
        {
            _subLayerModel = new NewSubLayerModel(_inputSettings, _dataSource);

            ClearInput();

            // The new model starts with the type the dropdown currently shows; this assignment
            // already runs Validate once.
            var currentData = _inputSettings.AvailableDataTypes[_labeledDataTypeInput.DropdownTmp.value];
            _subLayerModel.DataType.Value = currentData;

            // Forced off after that validation so the button starts disabled until the user edits
            // a field.
            _subLayerModel.IsValid.Value = false;
            _subLayerModel.IsValid.OnChanged += v => _createButton.interactable = v;
            _createButton.interactable = false;
        }

        public void ClearInput()
        {
            _labeledNameInput.InputFieldTmp.text = string.Empty;
            _labeledDescriptionInput.InputFieldTmp.text = string.Empty;
        }

        /// <summary>
        /// Pooled buttons are returned only in data source mode. OnCreateSubLayer subscribers are
        /// always dropped, while OnCreateDataSource is left in place.
        /// </summary>
        public void ClearHierarchyAndEvents()
        {
            if (_isMainLayer)
            {
                _newSubLayers.Values.ReturnToPool(_inputPool);
                _newSubLayers.Clear();
            }

            OnCreateSubLayer = null;
        }
    }
}
