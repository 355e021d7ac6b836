/*
 * Edits one prospect case in a data modal. SetInput fills the child widgets from a Case, and
 * GetCurrent builds a new Case from whatever the widgets hold. Init must run first, because it
 * caches the child widgets, installs decimal validators, fills the two case dropdowns and wires
 * every field and dropdown to raise OnEdited. While SetInput loads values, _pauseChange holds back
 * OnEdited, and a single notification is raised at the end. The nearest infrastructure is picked
 * by name from the list given to SetNearestRelevantInfrastructureOptions and kept as a
 * ContentIdentifier. The delete button reports the position of the case through OnDeleteCase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.NPD.Prospect;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Resources = Dorvorio.Shared.Models.NPD.Prospect.Resources;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ProspectData
{
    public class ProspectCaseInput : MonoBehaviour
    {
        /// <summary>
        /// Reads a number as FormatComma writes it (invariant culture, "," between thousands);
        /// empty or unreadable text gives 0.
        /// </summary>
        public static float ParseInput(TMP_InputField input)
        {
            // NumberStyles.Any also accepts a sign, spaces and an exponent; for example "1,234.50"
            // parses to 1234.5, and "abc" gives 0 rather than throwing.
            return float.TryParse(input.text, NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        private RectTransform _rectTr; 

        /// <summary>
        /// The RectTransform is looked up on first access and cached after that.
        /// </summary>
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        [SerializeField] private Button _deleteCaseButton;

        [SerializeField] private TMP_Dropdown _hydrocarbonCaseInput;
        [SerializeField] private TMP_Dropdown _prospectCaseInput;

        [Header("Resources")] 
        [SerializeField] private ProspectDataResourcesInput _inPlaceResourcesInput;
        [SerializeField] private ProspectDataResourcesInput _recoverableResourcesInput;

        [Space]
        [Header("Parameters")]
        [SerializeField] private ProspectDataParameterInput _paramDepthTopInput;
        [SerializeField] private ProspectDataParameterInput _paramAreaOfClosureInput;
        [SerializeField] private ProspectDataParameterInput _paramReservoirThicknessInput;
        [SerializeField] private ProspectDataParameterInput _paramHcColInput;
        [SerializeField] private ProspectDataParameterInput _paramGrossRockVolInput;
        [SerializeField] private ProspectDataParameterInput _paramNetGrossInput;
        [SerializeField] private ProspectDataParameterInput _paramPorosityInput;
        [SerializeField] private ProspectDataParameterInput _paramPermeabilityInput;
        [SerializeField] private ProspectDataParameterInput _paramWaterSatInput;
        [SerializeField] private ProspectDataParameterInput _paramBgInput;
        [SerializeField] private ProspectDataParameterInput _param1BoInput;
        [SerializeField] private ProspectDataParameterInput _paramGorFreeGasInput;
        [SerializeField] private ProspectDataParameterInput _paramGorOilInput;
        [SerializeField] private ProspectDataParameterInput _paramRecFacOilMainPhaseInput;
        [SerializeField] private ProspectDataParameterInput _paramRecFacGasAssPhaseInput;
        [SerializeField] private ProspectDataParameterInput _paramRecFacGasMainPhaseInput;
        [SerializeField] private ProspectDataParameterInput _paramRecFacLiquidAssPhaseInput;

        [Space]
        [SerializeField] private TMP_InputField _paramTempTopResInput;
        [SerializeField] private TMP_InputField _paramsPressureTopResInput;
        
        [Space]
        [SerializeField] private TMP_InputField _paramCutOffLowInput;
        [SerializeField] private TMP_InputField _paramCutOffBaseInput;
        [SerializeField] private TMP_InputField _paramCutOffHighInput;

        [Space]
        [SerializeField] private SearchableDropdown _nearestRelevantInfrastructureInput;
        [SerializeField] private MapObjectIdentifierButton _nearestRelevantInfrastructureButton;
        [SerializeField] private TMP_InputField _nearestRelevantInfraKmInput;
        
        
        /// <summary>
        /// Written by SetInput, ClearAllInput and the infrastructure dropdown handler, and copied
        /// into the Case by GetCurrent; null means nothing is chosen, and the button is then
        /// hidden.
        /// </summary>
        public ContentIdentifier NearestRelevantInfrastructureRef;
        /// <summary>
        /// The identifiers behind the dropdown names, kept in the caller's order; lookups go by
        /// Name, so the sorted display order does not matter.
        /// </summary>
        private List<ContentIdentifier> _possibleInfrastructureContentIdentifiers;
        

        [Header("NOD")]
        [SerializeField] private TMP_InputField _commentsInput;

        /// <summary>
        /// Reads the dropdown index and maps it through ParsePrettyCaseNumber, so an index outside
        /// 0 to 5 counts as 1 of 1.
        /// </summary>
        private Case.ProspectCaseNumber CaseNo1Of => ParsePrettyCaseNumber(_prospectCaseInput.value);
        private HydrocarbonCase HydrocarbonCase => ParsePrettyHcCaseName(_hydrocarbonCaseInput.value);

        public ProspectDataResourcesInput InPlaceResourcesInput => _inPlaceResourcesInput;
        public ProspectDataResourcesInput RecoverableResourcesInput => _recoverableResourcesInput;
        
        private Resources InPlaceResources => _inPlaceResourcesInput.GetResources();
        private Resources RecoverableResources => _recoverableResourcesInput.GetResources();

        private string TemperatureTopResString => _paramTempTopResInput.text;
        private string PressureTopResString => _paramsPressureTopResInput.text;

        private string CutOffLow => _paramCutOffLowInput.text;
        private string CutOffBase => _paramCutOffBaseInput.text;
        private string CutOffHigh => _paramCutOffHighInput.text;

        public float NearestRelevantInfraKm => ParseInput(_nearestRelevantInfraKmInput);
        private string Comments => _commentsInput.text;

        /// <summary>
        /// Raised whenever any field or dropdown changes, unless _pauseChange is set.
        /// </summary>
        public Action OnEdited;
        /// <summary>
        /// Receives 2 or 3, the position of the case the user asked to delete.
        /// </summary>
        public Action<int> OnDeleteCase;

        [Header("Formatting")]
        [SerializeField] private TMP_InputField[] _3Decimals;
        [SerializeField] private TMP_InputField[] _4Decimals;
        [SerializeField] private TMP_InputField[] _5Decimals;

        [Header("Stylables")]
        [SerializeField] private TMP_Text[] _h2Headers;

        private TMP_Text[] _textTmp;
        private TMP_InputField[] _inputFields;
        private TMP_Dropdown[] _dropdowns;
        private LabeledElement[] _labeledElements;

        /// <summary>
        /// Must be called once before SetTheme, ClearAllInput or SetInput, since those use the
        /// arrays cached here; a second call would add every listener again and raise OnEdited
        /// twice per change.
        /// </summary>
        public void Init()
        {
            // Passing true includes inactive children, so widgets in hidden sections are also
            // styled, cleared and wired.
            _textTmp = transform.GetComponentsInChildren<TMP_Text>(true);
            _inputFields = transform.GetComponentsInChildren<TMP_InputField>(true);
            _dropdowns = transform.GetComponentsInChildren<TMP_Dropdown>(true);
            _labeledElements = transform.GetComponentsInChildren<LabeledElement>(true);

            _deleteCaseButton.onClick.AddListener(DeleteCase);
            // _allowEditing is still false here, so the delete button starts hidden.
            ToggleDeleteCaseButtonActive();
            
            
            DecimalInputValidation v2 = new(2);
            DecimalInputValidation v3 = new(3);
            DecimalInputValidation v4 = new(4);
            DecimalInputValidation v5 = new(5);
            
            _possibleInfrastructureContentIdentifiers = new List<ContentIdentifier>();
            
            // The infrastructure dropdown stays locked until
            // SetNearestRelevantInfrastructureOptions supplies its options.
            _nearestRelevantInfrastructureInput.IsInteractable = false;
            _nearestRelevantInfrastructureInput.OnValueChanged += (_) => { UpdateNearestInfrastructureRefValue(); };
            
            
            // Max two decimals and comma input on all
            foreach (TMP_InputField inputField in _inputFields)
            {
                inputField.onValueChanged.AddListener((_) => { InvokeInputChange(); });

                if (inputField.contentType == TMP_InputField.ContentType.DecimalNumber)
                {
                    // Every field created as DecimalNumber gets the two-decimal validator here;
                    // the loops below run later and replace it on fields listed in _3Decimals,
                    // _4Decimals or _5Decimals.
                    inputField.contentType = TMP_InputField.ContentType.Custom;
                    inputField.onValidateInput = v2.ValidateInput;
                }
            }
            
            // Set labels
            _hydrocarbonCaseInput.SetOptions(GetPrettyHcCaseNames());
            // The option order must match ParsePrettyCaseNumber, and SetProspectCase writes the
            // enum's int value as the index, so the enum's numeric values have to line up with
            // these positions.
            _prospectCaseInput.SetOptions(GetPrettyCaseNumberNames());
            
            
            // Formatting inputs
            
            // Three decimals
            foreach (TMP_InputField inputField in _3Decimals)
            {
                inputField.contentType = TMP_InputField.ContentType.Custom;
                inputField.onValidateInput = v3.ValidateInput;
            }
            
            // Four decimals
            foreach (TMP_InputField inputField in _4Decimals)
            {
                inputField.contentType = TMP_InputField.ContentType.Custom;
                inputField.onValidateInput = v4.ValidateInput;
            }
            
            // Five decimals
            foreach (TMP_InputField inputField in _5Decimals)
            {
                inputField.contentType = TMP_InputField.ContentType.Custom;
                inputField.onValidateInput = v5.ValidateInput;
            }

            foreach (TMP_Dropdown dropdown in _dropdowns)
            {
                dropdown.onValueChanged.AddListener(_ => InvokeInputChange());
            }
        }
        
        /// <summary>
        /// Restyles every cached widget and the delete button with the given style.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _deleteCaseButton.StyleButton(style, SelectableStyle.Dark, true);
            
            foreach (TMP_Text tmpText in _textTmp)
            {
                // The alpha is saved and restored around StyleText, so text made partly
                // transparent keeps its transparency after restyling.
                float a = tmpText.alpha;
                tmpText.StyleText(TextType.Regular);
                tmpText.SetAlpha(a);
            }
            
            foreach (TMP_Text tmpText in _h2Headers) tmpText.StyleText(TextType.Regular);
            foreach (TMP_InputField tmpInputField in _inputFields) tmpInputField.StyleInputField(style);
            foreach (TMP_Dropdown tmpDropdown in _dropdowns) tmpDropdown.StyleDropdown(style);
            foreach (LabeledElement labeledElement in _labeledElements) labeledElement.SetTheme(style);
        }

        /// <summary>
        /// Each cleared field and reset dropdown fires its change listener, so OnEdited can be
        /// raised many times here unless a pause is active.
        /// </summary>
        public void ClearAllInput()
        {
            foreach (TMP_InputField inputField in _inputFields) inputField.text = "";
            foreach (TMP_Dropdown dropdown in _dropdowns) dropdown.value = 0;
            
            SetProspectCase(Case.ProspectCaseNumber.Case1Of1);

            NearestRelevantInfrastructureRef = null;
            _nearestRelevantInfrastructureButton.gameObject.SetActive(false);
            // Index 0 of the infrastructure dropdown is the "Not set" entry added by
            // SetNearestRelevantInfrastructureOptions.
            _nearestRelevantInfrastructureInput.SetValue(0);
        }

        /// <summary>
        /// Each property read here parses the widgets again, so the result is a snapshot of what is
        /// shown at the moment of the call: empty temperature or pressure becomes 0, and the
        /// cut-off values stay as the raw text.
        /// </summary>
        public Case GetCurrent()
        {
            Case prospectCase = new(CaseNo1Of)
            {
                HcCase = HydrocarbonCase,
                InPlaceResources = InPlaceResources,
                RecoverableResources = RecoverableResources,
                Parameters = Parameters,
                TemperatureTopRes = TemperatureTopRes,
                PressureTopRes = PressureTopRes,
                CutoffCriteria1 = CutOffLow,
                CutoffCriteria2 = CutOffBase,
                CutoffCriteria3 = CutOffHigh,
                NearestRelevantInfrastructure = NearestRelevantInfrastructureRef,
                NearestRelevantInfraKm = NearestRelevantInfraKm,
            };
            // The comment text is passed to AppendComment rather than assigned to a property.
            prospectCase.AppendComment(Comments);

            return prospectCase;
        }

        private ProspectParameters Parameters
        {
            get
            {
                // Builds a new ProspectParameters on every read, taking one phase from each
                // parameter input.
                return new ProspectParameters
                {
                    DepthToTopOfProspect = _paramDepthTopInput.GetPhase(),
                    AreaOfClosure = _paramAreaOfClosureInput.GetPhase(),
                    ReservoirThickness = _paramReservoirThicknessInput.GetPhase(),
                    HcColumnInProspect = _paramHcColInput.GetPhase(),
                    GrossRockVol = _paramGrossRockVolInput.GetPhase(),
                    NetGross = _paramNetGrossInput.GetPhase(),
                    Porosity = _paramPorosityInput.GetPhase(),
                    Permeability = _paramPermeabilityInput.GetPhase(),
                    WaterSaturation = _paramWaterSatInput.GetPhase(),
                    Bg = _paramBgInput.GetPhase(),
                    Bo = _param1BoInput.GetPhase(),
                    GorFreeGas = _paramGorFreeGasInput.GetPhase(),
                    GorOil = _paramGorOilInput.GetPhase(),
                    RecovOilMain = _paramRecFacOilMainPhaseInput.GetPhase(),
                    RecovGasAss = _paramRecFacGasAssPhaseInput.GetPhase(),
                    RecovGasMain = _paramRecFacGasMainPhaseInput.GetPhase(),
                    RecovLiquidAss = _paramRecFacLiquidAssPhaseInput.GetPhase()
                };
            }
        }

        private float TemperatureTopRes => ParseInput(_paramTempTopResInput);
        private float PressureTopRes => ParseInput(_paramsPressureTopResInput);

        /// <summary>
        /// A serializable group of four legacy InputFields for one phase's low, mode, mean and high
        /// values.
        /// </summary>
        [Serializable]
        public struct Volume
        {
            public InputField Low;
            public InputField BaseMode;
            public InputField BaseMean;
            public InputField High;

            public void SetInputValues(Phase phase)
            {
                // "n2" with the invariant culture writes two decimals and comma thousands
                // separators; for example, 1234.5 becomes "1,234.50".
                Low.text = phase.LowP90.ToString("n2", CultureInfo.InvariantCulture);
                BaseMode.text = phase.BaseMode.ToString("n2", CultureInfo.InvariantCulture);
                BaseMean.text = phase.BaseMean.ToString("n2", CultureInfo.InvariantCulture);
                High.text = phase.HighP10.ToString("n2", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Read only by ToggleDeleteCaseButtonActive, and false until SetInput supplies a value.
        /// </summary>
        private bool _allowEditing;
        
        /// <summary>
        /// Setting a widget's text or dropdown value fires its change listener, so the pause set
        /// first keeps those events from reaching OnEdited; the final InvokeInputChange(true)
        /// clears the pause and raises OnEdited once. If prospectCase is null, the method returns
        /// with the pause still set and the widgets unchanged.
        /// </summary>
        public void SetInput(Case prospectCase, bool allowEditing)
        {
            _pauseChange = true;
            _allowEditing = allowEditing;

            if (prospectCase == null)
                return;

            // This two-digit precision is used below for the temperature and pressure text.
            const int nearestKmPrecision = 2;
            
            // Case
            SetProspectCase((Case.ProspectCaseNumber)prospectCase.CaseNumber);
            
            // HC - Case
            SetHcCase(prospectCase.HcCase);
            
            // Resources
            if (prospectCase.InPlaceResources != null) _inPlaceResourcesInput.SetInputValues(prospectCase.InPlaceResources);
            if (prospectCase.RecoverableResources != null) _recoverableResourcesInput.SetInputValues(prospectCase.RecoverableResources);
            
            // Parameters
            if (prospectCase.Parameters != null)
            {
                // Each parameter is written with its own number of decimals: gross rock volume 3,
                // Bg 4, permeability 5, and all others 2.
                _paramDepthTopInput.SetInputValues(prospectCase.Parameters.DepthToTopOfProspect, 2);
                _paramAreaOfClosureInput.SetInputValues(prospectCase.Parameters.AreaOfClosure, 2);
                _paramReservoirThicknessInput.SetInputValues(prospectCase.Parameters.ReservoirThickness, 2);
                _paramHcColInput.SetInputValues(prospectCase.Parameters.HcColumnInProspect, 2);
                _paramGrossRockVolInput.SetInputValues(prospectCase.Parameters.GrossRockVol, 3);
                _paramNetGrossInput.SetInputValues(prospectCase.Parameters.NetGross, 2);
                _paramPorosityInput.SetInputValues(prospectCase.Parameters.Porosity, 2);
                _paramPermeabilityInput.SetInputValues(prospectCase.Parameters.Permeability, 5);
                _paramWaterSatInput.SetInputValues(prospectCase.Parameters.WaterSaturation, 2);
                _paramBgInput.SetInputValues(prospectCase.Parameters.Bg, 4);
                _param1BoInput.SetInputValues(prospectCase.Parameters.Bo, 2);
                _paramGorFreeGasInput.SetInputValues(prospectCase.Parameters.GorFreeGas, 2);
                _paramGorOilInput.SetInputValues(prospectCase.Parameters.GorOil, 2);
                _paramRecFacOilMainPhaseInput.SetInputValues(prospectCase.Parameters.RecovOilMain, 2);
                _paramRecFacGasAssPhaseInput.SetInputValues(prospectCase.Parameters.RecovGasAss, 2);
                _paramRecFacGasMainPhaseInput.SetInputValues(prospectCase.Parameters.RecovGasMain, 2);
                _paramRecFacLiquidAssPhaseInput.SetInputValues(prospectCase.Parameters.RecovLiquidAss, 2);
            }
            
            // Resources - Case
            _paramTempTopResInput.text = prospectCase.TemperatureTopRes.FormatComma(nearestKmPrecision);
            // FormatComma writes the value in the form ParseInput reads, so GetCurrent returns the
            // same number for the shown precision.
            _paramsPressureTopResInput.text = prospectCase.PressureTopRes.FormatComma(nearestKmPrecision);
            
            // Cut Offs
            _paramCutOffLowInput.text = prospectCase.CutoffCriteria1;
            _paramCutOffBaseInput.text = prospectCase.CutoffCriteria2;
            _paramCutOffHighInput.text = prospectCase.CutoffCriteria3;
            
            // Nearest relevant infrastructure
            if (prospectCase.NearestRelevantInfrastructure == null)
            {
                _nearestRelevantInfrastructureButton.gameObject.SetActive(false);
                _nearestRelevantInfrastructureInput.SetValue(0);
                NearestRelevantInfrastructureRef = null;
            }
            else
            {
                NearestRelevantInfrastructureRef = prospectCase.NearestRelevantInfrastructure;
                _nearestRelevantInfrastructureButton.gameObject.SetActive(true);
                _nearestRelevantInfrastructureButton.Init(prospectCase.NearestRelevantInfrastructure.ToMapObjectRef());
                // Rebuilt at once so the button's size fits its new contents in the same frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_nearestRelevantInfrastructureButton.RectTr);
                
                // If the optional infrastructure have been set somewhere else, we need to update the optionsstring index to match the loaded value
                if (_nearestRelevantInfrastructureInput.Options.Any())
                    _nearestRelevantInfrastructureInput.SetValue(_nearestRelevantInfrastructureInput.Options.GetIndex(prospectCase.NearestRelevantInfrastructure.Name));
            }

            // Written with the invariant culture and no thousands separators; for example, 12.5
            // becomes "12.5".
            if (!string.IsNullOrEmpty(prospectCase.NearestRelevantInfraKm.ToString(CultureInfo.InvariantCulture)))
                _nearestRelevantInfraKmInput.text = prospectCase.NearestRelevantInfraKm.ToString(CultureInfo.InvariantCulture);
            
            // Case - info
            _commentsInput.text = prospectCase.Comments;
            
            // Runs after _allowEditing and the case number are both set, so the button reflects
            // the loaded case.
            ToggleDeleteCaseButtonActive();
            InvokeInputChange(true);
        }

        /// <summary>
        /// Shows the delete button only when editing is allowed and the selected case is 2 of 2, 2
        /// of 3 or 3 of 3; a first case can never be deleted from here.
        /// </summary>
        private void ToggleDeleteCaseButtonActive()
        {
            if (!_allowEditing)
            {
                _deleteCaseButton.gameObject.SetActive(false);
                return;
            }
            
            if (CaseNo1Of is
                Case.ProspectCaseNumber.Case1Of1 or
                Case.ProspectCaseNumber.Case1Of2 or
                Case.ProspectCaseNumber.Case1Of3)
            {
                _deleteCaseButton.gameObject.SetActive(false);
                return;
            }
            
            _deleteCaseButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Maps the selected case to its position: 2 of 2 and 2 of 3 report 2, 3 of 3 reports 3,
        /// and any first case reports nothing.
        /// </summary>
        private void DeleteCase()
        {
            if (CaseNo1Of is
                Case.ProspectCaseNumber.Case2Of2 or
                Case.ProspectCaseNumber.Case2Of3)
            {
                OnDeleteCase?.Invoke(2);
                return;
            }
            
            if (CaseNo1Of == Case.ProspectCaseNumber.Case3Of3)
                OnDeleteCase?.Invoke(3);
        }

        public void SetHcCase(HydrocarbonCase hcCase)
        {
            // The enum value is used directly as the dropdown index, which has to match the order
            // of GetPrettyHcCaseNames.
            _hydrocarbonCaseInput.value = (int)hcCase;
        }
        
        public void SetProspectCase(Case.ProspectCaseNumber prospectCase)
        {
            _prospectCaseInput.value = (int)prospectCase;
        }

        public void SetInPlaceResources(Resources resources)
        {
            _inPlaceResourcesInput.SetInputValues(resources);
        }

        public void SetRecoverableResources(Resources resources)
        {
            _recoverableResourcesInput.SetInputValues(resources);
        }

        /// <summary>
        /// A parameter whose phase is skipped keeps whatever text its input already shows.
        /// </summary>
        public void SetProspectParameters(ProspectParameters parameters)
        {
            if (!PhaseHasInvalidValues(parameters.DepthToTopOfProspect)) _paramDepthTopInput.SetInputValues(parameters.DepthToTopOfProspect, 2);
            if (!PhaseHasInvalidValues(parameters.AreaOfClosure)) _paramAreaOfClosureInput.SetInputValues(parameters.AreaOfClosure, 2);
            if (!PhaseHasInvalidValues(parameters.ReservoirThickness)) _paramReservoirThicknessInput.SetInputValues(parameters.ReservoirThickness, 2);
            if (!PhaseHasInvalidValues(parameters.HcColumnInProspect)) _paramHcColInput.SetInputValues(parameters.HcColumnInProspect, 2);
            if (!PhaseHasInvalidValues(parameters.GrossRockVol)) _paramGrossRockVolInput.SetInputValues(parameters.GrossRockVol, 3);
            if (!PhaseHasInvalidValues(parameters.NetGross)) _paramNetGrossInput.SetInputValues(parameters.NetGross, 2);
            if (!PhaseHasInvalidValues(parameters.Porosity)) _paramPorosityInput.SetInputValues(parameters.Porosity, 2);
            if (!PhaseHasInvalidValues(parameters.Permeability)) _paramPermeabilityInput.SetInputValues(parameters.Permeability, 5);
            if (!PhaseHasInvalidValues(parameters.WaterSaturation)) _paramWaterSatInput.SetInputValues(parameters.WaterSaturation, 2);
            if (!PhaseHasInvalidValues(parameters.Bg)) _paramBgInput.SetInputValues(parameters.Bg, 4);
            if (!PhaseHasInvalidValues(parameters.Bo)) _param1BoInput.SetInputValues(parameters.Bo, 2);
            if (!PhaseHasInvalidValues(parameters.GorFreeGas)) _paramGorFreeGasInput.SetInputValues(parameters.GorFreeGas, 2);
            if (!PhaseHasInvalidValues(parameters.GorOil)) _paramGorOilInput.SetInputValues(parameters.GorOil, 2);
            if (!PhaseHasInvalidValues(parameters.RecovOilMain)) _paramRecFacOilMainPhaseInput.SetInputValues(parameters.RecovOilMain, 2);
            if (!PhaseHasInvalidValues(parameters.RecovGasAss)) _paramRecFacGasAssPhaseInput.SetInputValues(parameters.RecovGasAss, 2);
            if (!PhaseHasInvalidValues(parameters.RecovGasMain)) _paramRecFacGasMainPhaseInput.SetInputValues(parameters.RecovGasMain, 2);
            if (!PhaseHasInvalidValues(parameters.RecovLiquidAss)) _paramRecFacLiquidAssPhaseInput.SetInputValues(parameters.RecovLiquidAss, 2);
        }
        
        /// <summary>
        /// Written with the invariant culture and no thousands separators, which ParseInput reads
        /// back; for example, 85.25 becomes "85.25".
        /// </summary>
        public void SetTemperatureTopRes(double value)
        {
            _paramTempTopResInput.text = value.ToString(CultureInfo.InvariantCulture);
        }
        
        public void SetPressureTopRes(double value)
        {
            _paramsPressureTopResInput.text = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns true only when low, base and high are all NaN; a phase with one or two NaN
        /// values counts as valid and is written.
        /// </summary>
        private bool PhaseHasInvalidValues(ProspectParameters.Phase phase)
        {
            return double.IsNaN(phase.Low) && double.IsNaN(phase.Base) && double.IsNaN(phase.High);
        }
        
        /// <summary>
        /// The positions of these labels are the indices that ParsePrettyHcCaseName decodes; "Not
        /// set" is index 4.
        /// </summary>
        private string[] GetPrettyHcCaseNames() => new string[] { "Oil", "Gas", "Oil&Gas", "Other", "Not set" };

        private HydrocarbonCase ParsePrettyHcCaseName(int value)
        {
            // Any index other than 0 to 3, including the "Not set" index 4, maps to NotSet.
            return value switch
            {
                0 => HydrocarbonCase.Oil,
                1 => HydrocarbonCase.Gas,
                2 => HydrocarbonCase.OilAndGas,
                3 => HydrocarbonCase.Other,
                _ => HydrocarbonCase.NotSet
            };
        }

        private string[] GetPrettyCaseNumberNames() => new string[] { "1 of 1", "1 of 2", "1 of 3", "2 of 2", "2 of 3", "3 of 3" };
        
        /// <summary>
        /// Index 3, for example, gives Case2Of2; an unknown index falls back to Case1Of1.
        /// </summary>
        private Case.ProspectCaseNumber ParsePrettyCaseNumber(int value)
        {
            return value switch
            {
                0 => Case.ProspectCaseNumber.Case1Of1,
                1 => Case.ProspectCaseNumber.Case1Of2,
                2 => Case.ProspectCaseNumber.Case1Of3,
                3 => Case.ProspectCaseNumber.Case2Of2,
                4 => Case.ProspectCaseNumber.Case2Of3,
                5 => Case.ProspectCaseNumber.Case3Of3,
                _ => Case.ProspectCaseNumber.Case1Of1
            };
        }

        /// <summary>
        /// Rebuilds the infrastructure dropdown as "Not set" at index 0 followed by the names
        /// sorted alphabetically; for example, identifiers named B and A give "Not set", "A", "B".
        /// It also unlocks the dropdown and subscribes the selection handler again.
        /// </summary>
        public void SetNearestRelevantInfrastructureOptions(List<ContentIdentifier> possibleInfrastructureContentIdentifiers)
        {
            List<string> options = new() { "Not set" };
            options.AddRange(possibleInfrastructureContentIdentifiers.OrderBy(x => x.Name).Select(x => x.Name));
            _possibleInfrastructureContentIdentifiers = possibleInfrastructureContentIdentifiers;
            _nearestRelevantInfrastructureInput.ClearEvents();
            _nearestRelevantInfrastructureInput.ResetOptions();
            _nearestRelevantInfrastructureInput.SetOptions(options);
            _nearestRelevantInfrastructureInput.IsInteractable = true;
            _nearestRelevantInfrastructureInput.OnValueChanged += (_) => { UpdateNearestInfrastructureRefValue(); };
            
            // If the optional infrastructure changes after the nod has been saved we need to update the value
            if (NearestRelevantInfrastructureRef != null)
            {
                _nearestRelevantInfrastructureButton.Init(NearestRelevantInfrastructureRef.ToMapObjectRef());
                _nearestRelevantInfrastructureButton.gameObject.SetActive(true);
                LayoutRebuilder.ForceRebuildLayoutImmediate(_nearestRelevantInfrastructureButton.RectTr);

                if (_nearestRelevantInfrastructureInput.Options.Any())
                    _nearestRelevantInfrastructureInput.SetValue(_nearestRelevantInfrastructureInput.Options.GetIndex(NearestRelevantInfrastructureRef.Name));
            }
        }

        /// <summary>
        /// Turns the selected name back into an identifier: the first identifier with that exact
        /// name becomes the reference and is shown on the button; a name with no match, such as
        /// "Not set", clears the reference and resets the dropdown to index 0.
        /// </summary>
        private void UpdateNearestInfrastructureRefValue()
        {
            // Without options there is nothing to match, so the current reference is left as it
            // is.
            if (!_nearestRelevantInfrastructureInput.HasOptions) return;

            string newInfrastructureReferenceName = _nearestRelevantInfrastructureInput.ValueText;
            

            // With duplicate names, the first identifier in the caller's list wins.
            ContentIdentifier newInfrastructureReference = _possibleInfrastructureContentIdentifiers.FirstOrDefault(x => x.Name.Equals(newInfrastructureReferenceName));
            
            if (newInfrastructureReference == null)
            {
                NearestRelevantInfrastructureRef = null;
                _nearestRelevantInfrastructureButton.gameObject.SetActive(false);
                _nearestRelevantInfrastructureInput.SetValue(0);
            }
            else
            {
                NearestRelevantInfrastructureRef = newInfrastructureReference;
                _nearestRelevantInfrastructureButton.gameObject.SetActive(true);
                _nearestRelevantInfrastructureButton.Init(newInfrastructureReference.ToMapObjectRef());
                LayoutRebuilder.ForceRebuildLayoutImmediate(_nearestRelevantInfrastructureButton.RectTr);
                _nearestRelevantInfrastructureInput.SetValue(_nearestRelevantInfrastructureInput.Options.GetIndex(newInfrastructureReferenceName));
            }
        }

        /// <summary>
        /// While true, field and dropdown changes do not raise OnEdited; only
        /// InvokeInputChange(true) clears it.
        /// </summary>
        private bool _pauseChange;
        
        /// <summary>
        /// The form used by the widget listeners; it never clears the pause.
        /// </summary>
        private void InvokeInputChange()
        {
            InvokeInputChange(false);
        }
        private void InvokeInputChange(bool resetPause)
        {
            if (resetPause) _pauseChange = false;
            if (!_pauseChange) OnEdited?.Invoke();
        }

        /// <summary>
        /// Called by Unity when the object is enabled.
        /// </summary>
        [UsedImplicitly]
        private void OnEnable()
        {
            // Rebuilds the layout immediately and once more on the next frame, so content changed
            // later in the enabling frame is also laid out.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            InputHandler.Instance.CallNextFrame(() =>
                                                {
                                                    LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
                                                });
        }
    }
}
