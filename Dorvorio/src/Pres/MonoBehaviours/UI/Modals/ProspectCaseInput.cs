/*
 * Form component that shows one prospect case as editable fields and reads them back into a Case.
 * Init collects every text, input field, dropdown and labeled element under the object, hooks
 * change listeners and decimal validators, and fills the enum dropdowns. SetTheme and
 * ClearAllInput walk those cached arrays, so Init has to run before either. SetInput clears the
 * form and writes an INpdProspect into the fields while _pauseChange holds back OnEdited, then
 * raises it once at the end. GetCurrent goes the other way, reading each field through properties
 * that re-parse on every access and assembling a new Case, where empty or unparsable numeric
 * fields read as -1.
 */
using System;
using System.Globalization;
using DG.Tweening;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ProspectData;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.Utils;
using Dorvorio.Shared.Models.NPD.Prospect;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TMP_InputField = TMPro.TMP_InputField;
using UnityInputField = UnityEngine.UI.InputField;
using Resources = Dorvorio.Shared.Models.NPD.Prospect.Resources;

// ReSharper disable Unity.ExpensiveInlineGetter

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public class ProspectCaseInput : MonoBehaviour
    {
        /// <summary>
        /// Four input fields holding the low, base mode, base mean and high values of one Phase.
        /// </summary>
        [Serializable]
        public struct Volume
        {
            public InputField Low;
            public InputField BaseMode;
            public InputField BaseMean;
            public InputField High;

            /// <summary>
            /// Writes the phase's four values as invariant-culture "n2" strings, which include
            /// group separators, so 1234.5 appears as "1,234.50".
            /// </summary>
            public void SetInputValues(Phase phase)
            {
                Low.text = phase.LowP90.ToString("n2", CultureInfo.InvariantCulture);
                BaseMode.text = phase.BaseMode.ToString("n2", CultureInfo.InvariantCulture);
                BaseMean.text = phase.BaseMean.ToString("n2", CultureInfo.InvariantCulture);
                High.text = phase.HighP10.ToString("n2", CultureInfo.InvariantCulture);
            }
        }



        private RectTransform _rectTr;
        /// <summary>
        /// Looks up the RectTransform on first access and reuses it afterwards; OnEnable uses it
        /// for layout rebuilds.
        /// </summary>
        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();

        /// <summary>
        /// These NPD labels are only written by SetInput, which sets each to "No data".
        /// </summary>
        [SerializeField] private TMP_Text _npdPlay;
        [SerializeField] private TMP_Text _npdProspectId;
        [SerializeField] private TMP_Text _npdNewPlay;
        [SerializeField] private TMP_Text _npdApproved;
        [SerializeField] private TMP_Text _npdOutsidePlay;

        [SerializeField, Header("Base")] private TMP_InputField _prospectNameInput;
        [SerializeField] private TMP_InputField _blockInput;
        [SerializeField] private TMP_Dropdown _typeInput;

        [SerializeField, Header("Specs")] private TMP_Dropdown _hydrocarbonCaseInput;
        [SerializeField] private TMP_InputField _repCompInput;
        [SerializeField] private TMP_InputField _assYearInput;
        [SerializeField] private TMP_InputField _structuralElementInput;
        [SerializeField] private TMP_Dropdown _caseNoInput;
        [SerializeField] private TMP_InputField _trapTypeInput;
        [SerializeField] private TMP_InputField _waterDepthInput;
        [SerializeField] private TMP_Dropdown _seismicDatabaseInput;
        [SerializeField] private TMP_InputField _refDocInput;

        [SerializeField, Header("Resources")]
        private ProspectDataResourcesInput _inPlaceResourcesInput;

        [SerializeField] private ProspectDataResourcesInput _recoverableResourcesInput;

        [SerializeField, Space] private TMP_InputField _resChronoFromInput;
        [SerializeField] private TMP_InputField _resLithoFromInput;
        [SerializeField] private TMP_InputField _sourceRockChronoPriInput;
        [SerializeField] private TMP_InputField _sourceRockLithoPriInput;
        [SerializeField] private TMP_InputField _sealChronoInput;
        [SerializeField] private TMP_InputField _resChronoToInput;
        [SerializeField] private TMP_InputField _resLithoToInput;
        [SerializeField] private TMP_InputField _sourceRockChronoSecInput;
        [SerializeField] private TMP_InputField _sourceRockLithoSecInput;
        [SerializeField] private TMP_InputField _sealLithoInput;

        [SerializeField, Header("Probability")]
        private TMP_InputField _probTotalInput;

        [SerializeField] private TMP_InputField _oilCaseInput;
        [SerializeField] private TMP_InputField _gasCaseInput;
        [SerializeField] private TMP_InputField _oilAndGasCaseInput;
        [SerializeField] private TMP_InputField _resP1Input;
        [SerializeField] private TMP_InputField _trapP2Input;
        [SerializeField] private TMP_InputField _chargeP3Input;
        [SerializeField] private TMP_InputField _retensionP4Input;

        [SerializeField, Header("Parameters")]
        private ProspectDataParameterInput _paramDepthTopInput;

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

        [SerializeField, Space] private TMP_InputField _paramTempTopResInput;
        [SerializeField] private TMP_InputField _paramsPressureTopResInput;

        [SerializeField, Space] private TMP_InputField _paramCutOffLowInput;
        [SerializeField] private TMP_InputField _paramCutOffBaseInput;
        [SerializeField] private TMP_InputField _paramCutOffHighInput;

        [SerializeField, Header("Bonus")] private TMP_InputField _sourceInput;
        [SerializeField] private TMP_InputField _evaluationInput;
        [SerializeField] private TMP_InputField _resultInput;
        [SerializeField] private TMP_InputField _mainRiskInput;
        [SerializeField] private TMP_InputField _playInput;
        [SerializeField] private TMP_InputField _belongsToLicenceInput;

        [SerializeField, Header("Npd")] private TMP_InputField _commentsInput;
        [SerializeField] private TMP_InputField _inrappGeologInput;
        [SerializeField] private TMP_InputField _registrertInitInput;
        [SerializeField] private TMP_InputField _kartOppdInput;
        [SerializeField] private TMP_InputField _datoInput;
        [SerializeField] private TMP_InputField _registrertDatoInput;
        [SerializeField] private TMP_InputField _kartDatoInput;
        [SerializeField] private TMP_InputField _kartNrInput;


        /// <summary>
        /// Set only by SetInput and ClearAllInput; GetCurrent reads the name from here, not from
        /// any input field.
        /// </summary>
        public string ProspectName { get; private set; }

        public string Block => _blockInput.text;
        /// <summary>
        /// The cast relies on option index equalling enum value, which holds because Init fills
        /// this dropdown from Enum.GetNames and the enum's values run 0, 1, 2… in name order.
        /// </summary>
        public ProspectType Type => (ProspectType) _typeInput.value;
        public HydrocarbonCase HydrocarbonCase => (HydrocarbonCase) _hydrocarbonCaseInput.value;
        public string ReportedByCompany => _repCompInput.text;
        public string AssessmentYear => _assYearInput.text;
        public string StructuralElement => _structuralElementInput.text;
        /// <summary>
        /// Holds the prospect's case number from SetInput and -1 after ClearAllInput; no field
        /// edits it.
        /// </summary>
        public int CaseNo1Of { get; private set; }
        public string TrapType => _trapTypeInput.text;
        /// <summary>
        /// Parsed on every read, so an empty or unparsable field gives -1; "25.5" gives 25.5.
        /// </summary>
        public float WaterDepth => ParseInput(_waterDepthInput);
        public SeismicDatabase SeismicDatabase => (SeismicDatabase) _seismicDatabaseInput.value;
        public string ReferenceDocument => _refDocInput.text;

        /// <summary>
        /// Delegated to the child resource input component, which builds a new Resources each time.
        /// </summary>
        public Resources InPlaceResources => _inPlaceResourcesInput.GetResources();
        public Resources RecoverableResources => _recoverableResourcesInput.GetResources();

        private string ReservoirChronoFrom => _resChronoFromInput.text;
        private string ReservoirLithoFrom => _resLithoFromInput.text;
        private string SourceRockChronoPrimary => _sourceRockChronoPriInput.text;
        private string SourceRockLithoPrimary => _sourceRockLithoPriInput.text;
        private string SealChrono => _sealChronoInput.text;
        private string ReservoirChronoTo => _resChronoToInput.text;
        private string ReservoirLithoTo => _resLithoToInput.text;
        private string SourceRockChronoSecondary => _sourceRockChronoSecInput.text;
        private string SourceRockLithoSecondary => _sourceRockLithoSecInput.text;
        private string SealLitho => _sealLithoInput.text;

        /// <summary>
        /// A new ReservoirInfo is built from the ten current text fields on every read; the
        /// argument order pairs each From with its To and each Primary with its Secondary.
        /// </summary>
        public ReservoirInfo ReservoirInfo => new ReservoirInfo(
            ReservoirChronoFrom, ReservoirChronoTo,
            ReservoirLithoFrom, ReservoirLithoTo,
            SourceRockChronoPrimary, SourceRockChronoSecondary,
            SourceRockLithoPrimary, SourceRockLithoSecondary,
            SealChrono, SealLitho);

        /// <summary>
        /// Probability components are parsed separately, each falling back to -1 when blank or not
        /// a plain decimal.
        /// </summary>
        private float Total => ParseInput(_probTotalInput);
        private float OilCase => ParseInput(_oilCaseInput);
        private float GasCase => ParseInput(_gasCaseInput);
        private float OilAndGasCase => ParseInput(_oilAndGasCaseInput);
        private float ReservoirP1 => ParseInput(_resP1Input);
        private float TrapP2 => ParseInput(_trapP2Input);
        private float ChargeP3 => ParseInput(_chargeP3Input);
        private float RetensionP4 => ParseInput(_retensionP4Input);

        /// <summary>
        /// Argument order must match the Probability constructor: total, oil, gas, oil-and-gas,
        /// then the P1 to P4 factors.
        /// </summary>
        public Probability Probability => new Probability(Total, OilCase, GasCase, OilAndGasCase, ReservoirP1, TrapP2,
            ChargeP3, RetensionP4);


        /// <summary>
        /// Each parameter comes from its own ProspectDataParameterInput, so the object reflects the
        /// fields at the moment of reading.
        /// </summary>
        public ProspectParameters Parameters => new ProspectParameters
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
            RecovLiquidAss = _paramRecFacLiquidAssPhaseInput.GetPhase(),
        };

        public float TemperatureTopRes => ParseInput(_paramTempTopResInput);
        public float PressureTopRes => ParseInput(_paramsPressureTopResInput);

        /// <summary>
        /// Cut-off criteria stay raw text and are passed on unparsed.
        /// </summary>
        public string CutOffLow => _paramCutOffLowInput.text;
        public string CutOffBase => _paramCutOffBaseInput.text;
        public string CutOffHigh => _paramCutOffHighInput.text;

        public string Source => _sourceInput.text;
        public string Evaluation => _evaluationInput.text;
        public string Result => _resultInput.text;
        public string MainRisk => _mainRiskInput.text;
        public string Play => _playInput.text;
        public string BelongsToLicence => _belongsToLicenceInput.text;

        public string Comments => _commentsInput.text;
        public string InrappAvGeologInit => _inrappGeologInput.text;
        public string RegistrertInit => _registrertInitInput.text;
        public string KartOppdatert => _kartOppdInput.text;
        public string Dato => _datoInput.text;
        public string RegistrertDato => _registrertDatoInput.text;
        public string KartDato => _kartDatoInput.text;
        public string KartNr => _kartNrInput.text;

        /// <summary>
        /// Raised with no arguments after user or programmatic edits unless SetInput has paused
        /// notifications; it may be left unassigned.
        /// </summary>
        public Action OnEdited;

        /// <summary>
        /// Fields listed here get validators allowing more decimals; Init applies them after the
        /// default two-decimal pass, so these win.
        /// </summary>
        [SerializeField, Header("Formatting")] private TMP_InputField[] _3Decimals;
        [SerializeField] private TMP_InputField[] _4Decimals;
        [SerializeField] private TMP_InputField[] _5Decimals;

        [SerializeField, Header("Stylables")] private Image _bonusInputBg;
        [SerializeField] private TMP_Text[] _h2Headers;

        /// <summary>
        /// Cached by Init, inactive children included, and reused by SetTheme and ClearAllInput.
        /// </summary>
        private TMP_Text[] _textTmp;
        private TMP_InputField[] _inputFields;
        private TMP_Dropdown[] _dropdowns;
        private LabeledElement[] _labeledElements;

        /// <summary>
        /// While true, change callbacks from fields and dropdowns do not reach OnEdited.
        /// </summary>
        private bool _pauseChange;


        /// <summary>
        /// Must run once before SetTheme, ClearAllInput or SetInput, since those iterate the arrays
        /// gathered here.
        /// </summary>
        public void Init(ScrollRect tabSnapScrollRect)
        {
            // Passing true includes inactive children, so fields on hidden tabs are also hooked,
            // styled and cleared.
            _textTmp = transform.GetComponentsInChildren<TMP_Text>(true);
            _inputFields = transform.GetComponentsInChildren<TMP_InputField>(true);
            _dropdowns = transform.GetComponentsInChildren<TMP_Dropdown>(true);
            _labeledElements = transform.GetComponentsInChildren<LabeledElement>(true);

            // One validator per decimal count is shared by every field that uses that count.
            var dec2 = new DecimalInputValidation(2);
            var dec3 = new DecimalInputValidation(3);
            var dec4 = new DecimalInputValidation(4);
            var dec5 = new DecimalInputValidation(5);

            foreach (var field in _inputFields)
            {
                // The new value is ignored; any text change, typed or assigned in code, leads to
                // InvokeInputChange.
                field.onValueChanged.AddListener(_ => InvokeInputChange());
                // Only fields set up as DecimalNumber get the two-decimal validator; other content
                // types keep their own behaviour.
                if (field.contentType == TMP_InputField.ContentType.DecimalNumber)
                {
                    field.contentType = TMP_InputField.ContentType.Custom;
                    field.onValidateInput = dec2.ValidateInput;
                }
            }

            // Runs after the general loop, so a field in this array ends with three decimals even
            // if it was first given two.
            foreach (var field in _3Decimals)
            {
                field.contentType = TMP_InputField.ContentType.Custom;
                field.onValidateInput = dec3.ValidateInput;
            }

            foreach (var field in _4Decimals)
            {
                field.contentType = TMP_InputField.ContentType.Custom;
                field.onValidateInput = dec4.ValidateInput;
            }

            foreach (var field in _5Decimals)
            {
                field.contentType = TMP_InputField.ContentType.Custom;
                field.onValidateInput = dec5.ValidateInput;
            }

            // Dropdown selection changes notify OnEdited the same way as text edits.
            foreach (var dropdown in _dropdowns)
            {
                dropdown.onValueChanged.AddListener(_ => InvokeInputChange());
            }

            // Options are the enum names in value order, which keeps dropdown index and enum value
            // aligned for the casts in the properties and SetInput.
            _seismicDatabaseInput.SetOptions(Enum.GetNames(typeof(SeismicDatabase)));
            _hydrocarbonCaseInput.SetOptions(Enum.GetNames(typeof(HydrocarbonCase)));
            _typeInput.SetOptions(Enum.GetNames(typeof(ProspectType)));

            // Requires a SelectableTabber on the same GameObject; without one GetComponent returns
            // null and this call throws.
            GetComponent<SelectableTabber>().InitTabbingInspectorAssigned(tabSnapScrollRect);
        }

        /// <summary>
        /// Applies the style to every element gathered by Init, so elements added later are not
        /// restyled.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _bonusInputBg.color = style.UiLight;
            foreach (var txt in _textTmp)
            {
                // Alpha is saved before styling and restored after, so texts keep the transparency
                // they had whatever the style sets.
                float cached = txt.alpha;
                txt.StyleText(TextType.Regular, null);
                txt.SetAlpha(cached);
            }

            foreach (var txt in _h2Headers)
            {
                txt.StyleText(TextType.Regular, null);
            }

            foreach (var field in _inputFields)
            {
                field.StyleInputField(style, false);
            }

            foreach (var dropdown in _dropdowns)
            {
                dropdown.StyleDropdown(style, DropdownStyle.Regular);
            }

            foreach (var el in _labeledElements)
            {
                el.SetTheme(style);
            }
        }


        /// <summary>
        /// Accepts digits with an optional decimal point in invariant culture only; signs, spaces
        /// and thousands separators fail, so "3.75" gives 3.75 while "-2", " 7" or "1,000" give
        /// defaultValue.
        /// </summary>
        public static float ParseInput(TMP_InputField input, float defaultValue = -1)
        {
            var f = defaultValue;
            // TryParse writes 0 to f on failure, so the default has to be assigned again here.
            if (!float.TryParse(input.text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out f))
                f = defaultValue;
            return f;
        }

        /// <summary>
        /// Same parsing rules as the public overload, for legacy Unity UI input fields.
        /// </summary>
        private float ParseInput(UnityInputField input, float defaultValue = -1)
        {
            var f = defaultValue;
            if (!float.TryParse(input.text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out f))
                f = defaultValue;
            return f;
        }

        /// <summary>
        /// Assigning text and dropdown values fires their change callbacks, so each assignment here
        /// notifies OnEdited unless _pauseChange is set.
        /// </summary>
        public void ClearAllInput()
        {
            foreach (var field in _inputFields)
            {
                field.text = "";
            }

            foreach (var dropdown in _dropdowns)
            {
                dropdown.value = 0;
            }

            ProspectName = string.Empty;
            // -1 marks that no case number has been loaded.
            CaseNo1Of = -1;
        }


        /// <summary>
        /// Builds a new Case from the current form state; every numeric property re-parses its
        /// field, so this reflects edits made since the last load.
        /// </summary>
        public Case GetCurrent()
        {
            // Play and CaseNo1Of go to the constructor, and CaseNo1Of is also written to
            // CaseNumber below.
            var cse = new Case(ProspectName, Type, HydrocarbonCase, Play, CaseNo1Of)
            {
                Block = Block,
                ReportedByCompany = ReportedByCompany,
                AssessmentYear = Conversions.ParseInt(AssessmentYear),
                ReferenceDocument = ReferenceDocument,
                CaseNumber = CaseNo1Of,
                StructuralElement = StructuralElement,
                TypeOfTrap = TrapType,
                WaterDepthMeterMsl = WaterDepth,
                SeismicDatabase = SeismicDatabase,
                InPlaceResources = InPlaceResources,
                RecoverableResources = RecoverableResources,
                Reservoir = ReservoirInfo,
                Probability = Probability,
                Parameters = Parameters,
                TemperatureTopRes = TemperatureTopRes,
                PressureTopRes = PressureTopRes,
                CutoffCriteria1 = CutOffLow,
                CutoffCriteria2 = CutOffBase,
                CutoffCriteria3 = CutOffHigh,
            };
            // Comments are passed through AppendComment after construction instead of being set in
            // the initializer.
            cse.AppendComment(Comments);
            cse.Source = Source;
            cse.Evaluation = Evaluation;
            cse.Result = Result;
            cse.MainRisk = MainRisk;
            cse.BelongsToLicence = BelongsToLicence;
            return cse;
        }


        /// <summary>
        /// Replaces the whole form with one prospect; fields whose source section is null stay
        /// empty after the clear.
        /// </summary>
        public void SetInput(INpdProspect prospect)
        {
            // The clear and every assignment below trigger change callbacks, and this flag turns
            // each of them into a no-op.
            _pauseChange = true; // Pause repeated change notifications while the fields are set
            ClearAllInput();
            // With a null prospect the form is left cleared and the method returns before the
            // final notification.
            if (prospect == null) return;
            // Precision passed to FormatComma for the scalar numeric fields; parameter inputs get
            // their own counts further down.
            const int formatX = 2;
            ProspectName = prospect.Name;
            CaseNo1Of = prospect.CaseNumber;

            _blockInput.text = prospect.Block;
            // Enum values are written as dropdown indices, matching the option order Init set from
            // Enum.GetNames.
            _typeInput.value = (int) prospect.ProspectType;
            _assYearInput.text = prospect.AssessmentYear.ToString();
            _npdPlay.text = "No data";
            _npdApproved.text = "No data";
            _npdNewPlay.text = "No data";
            _npdOutsidePlay.text = "No data";

            _hydrocarbonCaseInput.value = (int) prospect.Case;
            _repCompInput.text = prospect.ReportedByCompany;
            _structuralElementInput.text = prospect.StructuralElement;
            _trapTypeInput.text = prospect.TypeOfTrap;
            _waterDepthInput.text = prospect.WaterDepthMeterMsl.FormatComma(formatX);
            _seismicDatabaseInput.value = (int) prospect.SeismicDatabase;
            _refDocInput.text = prospect.ReferenceDocument;

            // Null resource sections leave their inputs as cleared instead of throwing.
            if (prospect.InPlaceResources != null) _inPlaceResourcesInput.SetInputValues(prospect.InPlaceResources);
            if (prospect.RecoverableResources != null)
                _recoverableResourcesInput.SetInputValues(prospect.RecoverableResources);

            // Without reservoir data the ten reservoir and source-rock fields keep the empty text
            // set by ClearAllInput.
            if (prospect.Reservoir != null)
            {
                _resChronoFromInput.text = prospect.Reservoir.ReservoirChronoFrom;
                _resLithoFromInput.text = prospect.Reservoir.ReservoirLithoFrom;
                _sourceRockChronoPriInput.text = prospect.Reservoir.SourceRockChronoPrimary;
                _sourceRockLithoPriInput.text = prospect.Reservoir.SourceRockLithoPrimary;
                _sealChronoInput.text = prospect.Reservoir.SealChrono;
                _resChronoToInput.text = prospect.Reservoir.ReservoirChronoTo;
                _resLithoToInput.text = prospect.Reservoir.ReservoirLithoTo;
                _sourceRockChronoSecInput.text = prospect.Reservoir.SourceRockChronoSecondary;
                _sourceRockLithoSecInput.text = prospect.Reservoir.SourceRockLithoSecondary;
                _sealLithoInput.text = prospect.Reservoir.SealLitho;
            }

            // All eight probability values share the two-decimal precision.
            if (prospect.Probability != null)
            {
                _probTotalInput.text = prospect.Probability.TotalCase.FormatComma(formatX);
                _oilCaseInput.text = prospect.Probability.OilCase.FormatComma(formatX);
                _gasCaseInput.text = prospect.Probability.GasCase.FormatComma(formatX);
                _oilAndGasCaseInput.text = prospect.Probability.OilAndGasCase.FormatComma(formatX);
                _resP1Input.text = prospect.Probability.ReservoirP1.FormatComma(formatX);
                _trapP2Input.text = prospect.Probability.TrapP2.FormatComma(formatX);
                _chargeP3Input.text = prospect.Probability.ChargeP3.FormatComma(formatX);
                _retensionP4Input.text = prospect.Probability.RetentionP4.FormatComma(formatX);
            }

            // Precision is chosen per parameter: gross rock volume 3, Bg 4, permeability 5, the
            // rest 2; Init attaches per-field decimal validators, so keep these counts in step
            // with the arrays those fields belong to.
            if (prospect.Parameters != null)
            {
                _paramDepthTopInput.SetInputValues(prospect.Parameters.DepthToTopOfProspect, 2);
                _paramAreaOfClosureInput.SetInputValues(prospect.Parameters.AreaOfClosure, 2);
                _paramReservoirThicknessInput.SetInputValues(prospect.Parameters.ReservoirThickness, 2);
                _paramHcColInput.SetInputValues(prospect.Parameters.HcColumnInProspect, 2);

                _paramGrossRockVolInput.SetInputValues(prospect.Parameters.GrossRockVol, 3);
                _paramNetGrossInput.SetInputValues(prospect.Parameters.NetGross, 2);
                _paramPorosityInput.SetInputValues(prospect.Parameters.Porosity, 2);
                _paramPermeabilityInput.SetInputValues(prospect.Parameters.Permeability, 5);
                _paramWaterSatInput.SetInputValues(prospect.Parameters.WaterSaturation, 2);
                _paramBgInput.SetInputValues(prospect.Parameters.Bg, 4);
                _param1BoInput.SetInputValues(prospect.Parameters.Bo, 2);
                _paramGorFreeGasInput.SetInputValues(prospect.Parameters.GorFreeGas, 2);
                _paramGorOilInput.SetInputValues(prospect.Parameters.GorOil, 2);
                _paramRecFacOilMainPhaseInput.SetInputValues(prospect.Parameters.RecovOilMain, 2);
                _paramRecFacGasAssPhaseInput.SetInputValues(prospect.Parameters.RecovGasAss, 2);
                _paramRecFacGasMainPhaseInput.SetInputValues(prospect.Parameters.RecovGasMain, 2);
                _paramRecFacLiquidAssPhaseInput.SetInputValues(prospect.Parameters.RecovLiquidAss, 2);
            }

            // Temperature, pressure and the text sections below are set whether or not the
            // optional sections above were present.
            _paramTempTopResInput.text = prospect.TemperatureTopRes.FormatComma(formatX);
            _paramsPressureTopResInput.text = prospect.PressureTopRes.FormatComma(formatX);
            _paramCutOffLowInput.text = prospect.CutoffCriteria1;
            _paramCutOffBaseInput.text = prospect.CutoffCriteria2;
            _paramCutOffHighInput.text = prospect.CutoffCriteria3;

            _commentsInput.text = prospect.Comments;
            _sourceInput.text = prospect.Source;
            _evaluationInput.text = prospect.Evaluation;
            _resultInput.text = prospect.Result;
            _mainRiskInput.text = prospect.MainRisk;
            _playInput.text = prospect.Play;
            _belongsToLicenceInput.text = prospect.BelongsToLicence;
            // Passing true lifts the pause and fires OnEdited once for the whole load, instead of
            // once per field.
            InvokeInputChange(true);
        }

        /// <summary>
        /// Parameterless form used by the field and dropdown listeners; it never clears the pause.
        /// </summary>
        private void InvokeInputChange() => InvokeInputChange(false);

        /// <summary>
        /// resetPause true both unpauses and notifies; false notifies only when no pause is active.
        /// </summary>
        private void InvokeInputChange(bool resetPause)
        {
            if (resetPause) _pauseChange = false;
            if (_pauseChange == false) OnEdited?.Invoke();
        }

        /// <summary>
        /// Called by Unity each time the object becomes active.
        /// </summary>
        [UsedImplicitly]
        private void OnEnable()
        {
            // Rebuilds the layout immediately so sizes are correct on the first frame the form is
            // shown.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            // A second rebuild is queued through InputHandler so the layout is recomputed again
            // after this frame's changes.
            InputHandler.Instance.CallNextFrame(
                () => LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr), 1);
        }
    }
}
