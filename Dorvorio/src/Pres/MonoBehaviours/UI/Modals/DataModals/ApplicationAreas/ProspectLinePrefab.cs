/*
 * Builds the rows of an application modal. Each prospect gets one row showing a table of up to
 * three cases: resources, discovery probability, reservoir and nearest infrastructure. Each
 * work-program phase gets one reorderable row with templated text inputs. ProspectRowData is built
 * from server models, clamps the case count to 1..3 and fills fixed three-slot arrays.
 * ProspectLinePrefab.BaseInit has to run before Init, because Init copies that data into text
 * cells, edits are written back into it, and theming relies on components BaseInit collects.
 * WorkProgramRearrangableLayout initialises a WorkProgramLinePrefab per WorkProgramData and
 * forwards edits and removals upward; each edit replaces the wrapper's WorkProgramInfo, which the
 * line shares with its holder.
 */
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.NOD.Applications;
using Dorvorio.Shared.Models.NOD.Prospect;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Dorvorio.Pres.MonoBehaviours.UI.Components.FadeableElement;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ApplicationAreas
{
    /// <summary>
    /// One prospect row. Every serialized array is indexed by case, so index i of a UI array shows
    /// slot i of the matching ProspectRowData array.
    /// </summary>
    public class ProspectLinePrefab : MonoBehaviour
    {
        /// <summary>
        /// Dims the row when the prospect is excluded. BaseInit sets the hidden alpha to 0.5 and
        /// keeps raycasts on, so a dimmed row and its toggle still take clicks.
        /// </summary>
        [SerializeField] private FadeableElement _fader;
        [SerializeField] private Toggle _toggle;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _errorIcon;
        [SerializeField] private TMP_Text _prospectNameText;
        [SerializeField] private TMP_Text _prospectTypeText;
        [SerializeField] private Button _removeButton;
        [SerializeField] private RectTransform _tableOuter;

        [Space, Header("Table fields")]
        [SerializeField] private TMP_Text[] _hcCases;
        [Space]
        [SerializeField] private TMP_Text[] _oilLowValue;
        [SerializeField] private TMP_Text[] _oilBaseValue;
        [SerializeField] private TMP_Text[] _oilHighValue;
        [SerializeField] private TMP_Text[] _gasLowValue;
        [SerializeField] private TMP_Text[] _gasBaseValue;
        [SerializeField] private TMP_Text[] _gasHighValue;
        
        [Space]
        [SerializeField] private TMP_Text[] _discProbability;
        /// <summary>
        /// Editable per-case percentage. Its array index is the case index passed to
        /// Data.ApplyResourcesInAcreage.
        /// </summary>
        [SerializeField] private TMP_InputField[] _resInAcreageAppliedFor;
        [Space]
        [SerializeField] private TMP_Text[] _reservoirStratLevel;
        [SerializeField] private TMP_Text[] _reservoirDepth;
        [Space]
        [SerializeField] private TMP_Text[] _nearestInfraName;
        [SerializeField] private TMP_Text[] _nearestInfraKm;

        [Header("Case size containers")]
        [SerializeField] private LayoutElement _hcContainer;
        [SerializeField] private LayoutElement _probResContainer;

        [Header("Stylables")]
        [SerializeField] private Image[] _lightBgs;
        
        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        public ProspectRowData Data { get; private set; }
        
        /// <summary>
        /// Filled once in BaseInit and restyled on every SetTheme call.
        /// </summary>
        private TMP_Text[] _text;
        /// <summary>
        /// Only images whose GameObject name contains "--" are treated as borders.
        /// </summary>
        private Image[] _borders;

        /// <summary>
        /// Wires listeners and collects components. There is no guard, so each call adds another
        /// set of listeners. It returns this so Init can be chained.
        /// </summary>
        public ProspectLinePrefab BaseInit()
        {
            _fader.HiddenAlpha = 0.5f;
            _fader.RaycastSettings = RaycastSetting.AlwaysOn;

            // Routes user toggles through SetIsIncluded, which updates the fade and
            // Data.IsIncluded together.
            _toggle.onValueChanged.AddListener(SetIsIncluded);
            // The default overload collects only active children, so a text under an object that
            // is inactive at this moment is never themed.
            _text = RectTr.GetComponentsInChildren<TMP_Text>();
            _borders = RectTr.GetComponentsInChildren<Image>().Where(r => r.gameObject.name.Contains("--")).ToArray();
            _errorIcon.rectTransform.SetTooltip(
                Utility.Tooltip.TooltipState.PointToRectTransform("Failed loading prospect. \nPlease contact support",
                _errorIcon.rectTransform, 
                Dorvorio.Core.Utils.Alignment.Top));

            for (int i = 0; i < _resInAcreageAppliedFor.Length; i++)
            {
                // Copies the loop variable because the closures share one i. Without the copy
                // every listener would see i == Length when it fires.
                int caseIndex = i;
                _resInAcreageAppliedFor[i].onValueChanged.AddListener(
                    text =>
                    {
                        // Text that does not parse, such as "" or "abc", leaves the stored
                        // percentage unchanged. Data is read when the edit happens, so the value
                        // goes to the row Init last assigned.
                        if (float.TryParse(text, out float result))
                            Data.ApplyResourcesInAcreage(caseIndex, result);
                    });
            }
            
            return this;
        }
        
        /// <summary>
        /// A null data argument leaves the content untouched but still applies the theme. Error
        /// rows disable the toggle, swap the icon, hide the table and do not replace Data.
        /// </summary>
        public void Init(ProspectRowData data, bool allowEditing)
        {
            if (data != null)
            {
                _toggle.interactable = !data.HasError;
                
                _icon.gameObject.SetActive(!data.HasError);
                _errorIcon.gameObject.SetActive(data.HasError);
                _tableOuter.gameObject.SetActive(!data.HasError);
            
                if (data.HasError)
                {
                    _prospectNameText.text = "Failed loading prospect. Please contact support";
                }
                else
                {
                    // Data is assigned before ApplyData because ApplyData calls SetIsIncluded,
                    // which writes Data.IsIncluded.
                    Data = data;
                    ApplyData(data);
                }
            }
            
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }
        
        private void ApplyData(ProspectRowData data)
        {
            // A value that fails IsValidValue is shown as "--" instead of a formatted number.
            string TryGetText(double value)
            {
                if (value.IsValidValue() == false)
                    return "--";
                return value.AutoFormatValue();
            }
            
            // Syncs the toggle without firing its listener and sets the fade to match.
            SetIsIncluded(data.IsIncluded);

            // Each case adds an 18-unit line. For 3 cases the HC container is 50 + 54 = 104 and
            // the probability/resources container is 36 + 54 = 90.
            float contHeight1 = data.NumCases * 18;
            float calculatedHeight1 = 50 + contHeight1;
            _hcContainer.minHeight = calculatedHeight1;
            _hcContainer.preferredHeight = calculatedHeight1;
            
            float contHeight2 = data.NumCases * 18;
            float calculatedHeight2 = 36 + contHeight2;
            _probResContainer.minHeight = calculatedHeight2;
            _probResContainer.preferredHeight = calculatedHeight2;
            
            _prospectNameText.text = data.Name;
            _prospectTypeText.text = data.Type;
            
            // These loops run over the UI array lengths, not NumCases. Cells past NumCases show
            // unfilled slots: a null HC type becomes "N/A", and doubles stay 0.
            for (int i = 0; i < _hcCases.Length; i++)
                _hcCases[i].text = GetPrettyHcType(data.HcCases[i]);

            // The outer index of UnriskedOil and UnriskedGas is low/base/high (0/1/2); the inner
            // index is the case.
            for (int i = 0; i < _oilLowValue.Length; i++)
                _oilLowValue[i].text = TryGetText(data.UnriskedOil[0][i]);
            for (int i = 0; i < _oilBaseValue.Length; i++) 
                _oilBaseValue[i].text = TryGetText(data.UnriskedOil[1][i]);
            for (int i = 0; i < _oilHighValue.Length; i++) 
                _oilHighValue[i].text = TryGetText(data.UnriskedOil[2][i]);
            for (int i = 0; i < _gasLowValue.Length; i++) 
                _gasLowValue[i].text = TryGetText(data.UnriskedGas[0][i]);
            for (int i = 0; i < _gasBaseValue.Length; i++) 
                _gasBaseValue[i].text = TryGetText(data.UnriskedGas[1][i]);
            for (int i = 0; i < _gasHighValue.Length; i++) 
                _gasHighValue[i].text = TryGetText(data.UnriskedGas[2][i]);
            
            for (int i = 0; i < _discProbability.Length; i++) 
                _discProbability[i].text = TryGetText(data.DiscProbability[i]);
            // Only the display resets to "100", without notifying. ResInAcreageAppliedFor is not
            // written here; it keeps its own values, which start at 100 in the constructor.
            for (int i = 0; i < _resInAcreageAppliedFor.Length; i++)
                _resInAcreageAppliedFor[i].SetTextWithoutNotify("100");
            
            for (int i = 0; i < _reservoirStratLevel.Length; i++) 
                _reservoirStratLevel[i].text = data.ReservoirStratLevel[i];
            for (int i = 0; i < _reservoirDepth.Length; i++) 
                _reservoirDepth[i].text = TryGetText(data.ReservoirDepth[i]);

            for (int i = 0; i < _nearestInfraName.Length; i++) 
                _nearestInfraName[i].text = data.NearestName[i];
            for (int i = 0; i < _nearestInfraKm.Length; i++) 
                _nearestInfraKm[i].text = TryGetText(data.NearestKm[i]);
            
        }
        
        public void SetTheme(IUiStyle style)
        {
            _icon.StyleIcon(style);
            _errorIcon.color = style.UiYellow;
            
            foreach (var inputField in _resInAcreageAppliedFor)
                inputField.StyleInputField(style, false);

            foreach (var image in _lightBgs)
                image.color = style.UiLight;

            foreach (var text in _text)
            {
                // Skips entries that are null or whose objects have been destroyed since BaseInit
                // collected them.
                if (text == null) continue;
                
                text.StyleTextKeepSize();

                text.fontStyle = FontStyles.Normal;
                
                // Labels without rich text become single-line with an ellipsis. They also take
                // raycasts, so pointer events reach the HiddenTextViewer; EnsureComponent adds
                // only one per label across repeated SetTheme calls.
                if (text.richText == false)
                {
                    text.raycastTarget = true;
                    text.enableWordWrapping = false;
                    text.overflowMode = TextOverflowModes.Ellipsis;
                    text.EnsureComponent<HiddenTextViewer>();
                }
            }

            _borders.StyleBorders(style, style.UiDark);
        }
        
        /// <summary>
        /// Shared by the toggle listener and ApplyData. SetIsOnWithoutNotify stops the toggle from
        /// calling back into this method.
        /// </summary>
        private void SetIsIncluded(bool isIncluded)
        {
            _toggle.SetIsOnWithoutNotify(isIncluded);
            _fader.SetVisible(isIncluded);
            Data.IsIncluded = isIncluded;
        }
        
        /// <summary>
        /// "Oil&amp;Gas" and "OilAndGas" both show as "Oil&amp;Gas". Any other value, null
        /// included, falls to "N/A".
        /// </summary>
        private static string GetPrettyHcType(string hcType)
        {
            switch (hcType)
            {
                case "Oil":
                    return "Oil";
                case "Gas":
                    return "Gas";
                case "Oil&Gas":
                    return "Oil&Gas";
                case "OilAndGas":
                    return "Oil&Gas";
                default:
                    return "N/A";
            }
        }
    }

    /// <summary>
    /// Row model for one prospect. Equality and hashing use only Name and Type, so two rows with
    /// the same name and type count as duplicates even if their values differ.
    /// </summary>
    public class ProspectRowData : System.IEquatable<ProspectRowData>
    {
        /// <summary>
        /// Only ErrorRow sets this. Its arrays stay null, so such a row must never reach ApplyData.
        /// </summary>
        public bool HasError = false;
        
        public bool IsIncluded;
        public string Name;
        public string Type;
        public string ContentId;
        
        public int NumCases;
        public string[] HcCases;
        
        public double[][] UnriskedOil;
        public double[][] UnriskedGas;
        public double[] DiscProbability;
        public double[] ResInAcreageAppliedFor;

        public string[] ReservoirStratLevel;
        public double[] ReservoirDepth;
        
        public string[] NearestName;
        public double[] NearestKm;

        /// <summary>
        /// Builds a new instance on every access.
        /// </summary>
        public static ProspectRowData ErrorRow => new ProspectRowData
        {
            HasError = true
        };

        private ProspectRowData() {}
        public ProspectRowData(string name, string type, string contentId, 
            string[] hcCases, bool isIncluded, int numCases, 
            Dorvorio.Shared.Models.NOD.Prospect.Resources[] resources, Probability probability, ReservoirInfo reservoir, 
            ProspectParameters[] parameters, string[] nearestRelInf, double[] nearestRelInfKm)
        {
            Name = name;
            Type = type;
            ContentId = contentId;
            IsIncluded = isIncluded;

            // Clamps the case count, so 0 or a negative becomes 1 and 5 becomes 3.
            if (numCases <= 0)
                numCases = 1;
            else if (numCases > 3)
                numCases = 3;
            NumCases = numCases;

            // Every array has three slots whatever NumCases is, so UI loops over three cells never
            // go out of range.
            HcCases = new string[3];
            UnriskedOil = new double[][]{ new double[3], new double[3], new double[3]};
            UnriskedGas = new double[][]{ new double[3], new double[3], new double[3]};
            DiscProbability = new double[3];
            ResInAcreageAppliedFor = new double[3]{100, 100, 100};

            ReservoirStratLevel = new string[3];
            ReservoirDepth = new double[3];

            NearestName = new string[3];
            NearestKm = new double[3];

            // hcCases must be non-null and at most 3 long. Null entries leave the slot null.
            for (int i = 0; i < hcCases.Length; i++)
                if (hcCases[i] != null)
                    HcCases[i] = hcCases[i];
            
            if (resources != null)
            {
                // Loops over resources.Length, not NumCases, so more than 3 entries would overflow
                // the slots. Each value adds the main and associated phases; for example, an oil
                // low of 10 plus an associated 2 gives 12.
                for (int i = 0; i < resources.Length; i++)
                {
                    if (resources[i] == null)
                        continue;
                    
                    UnriskedOil[0][i] = resources[i].OilMainPhase.LowP90 + resources[i].OilAssociatedPhase.LowP90;
                    UnriskedOil[1][i] = resources[i].OilMainPhase.BaseMean + resources[i].OilAssociatedPhase.BaseMean;
                    UnriskedOil[2][i] = resources[i].OilMainPhase.HighP10 + resources[i].OilAssociatedPhase.HighP10;
                    UnriskedGas[0][i] = resources[i].GasMainPhase.LowP90 + resources[i].GasAssociatedPhase.LowP90;
                    UnriskedGas[1][i] = resources[i].GasMainPhase.BaseMean + resources[i].GasAssociatedPhase.BaseMean;
                    UnriskedGas[2][i] = resources[i].GasMainPhase.HighP10 + resources[i].GasAssociatedPhase.HighP10;
                }
            }

            if (probability != null)
            {
                // HcCases[i] must be non-null for every i below NumCases because Equals is called
                // on it. For TotalCase 0.3 and OilCase 0.5 an oil case gets 0.15. An unknown type
                // keeps factor 1.0, and a zero factor falls back to TotalCase.
                for (int i = 0; i < NumCases; i++)
                {
                    double specCase = 1.0;

                    if (HcCases[i].Equals("Oil"))
                        specCase = probability.OilCase;
                    else if (HcCases[i].Equals("Gas"))
                        specCase = probability.GasCase;
                    else if (HcCases[i].Equals("OilAndGas") || HcCases[i].Equals("Oil&Gas"))
                        specCase = probability.OilAndGasCase;
                    if (specCase != 0.0)
                        DiscProbability[i] = probability.TotalCase * specCase;
                    else
                        DiscProbability[i] = probability.TotalCase;
                }
            }

            if (reservoir != null)
            {
                // Every case gets the same level, made of the chrono and litho names joined by a
                // space.
                for (int i = 0; i < NumCases; i++)
                    ReservoirStratLevel[i] = reservoir.ReservoirChronoFrom + " " + reservoir.ReservoirLithoFrom;
            }

            if (parameters != null)
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i] == null)
                        continue;

                    // Uses the base value of the depth to top of prospect.
                    ReservoirDepth[i] = parameters[i].DepthToTopOfProspect.Base;
                }
            }

            if (nearestRelInf != null)
            {
                // nearestRelInfKm is read at the same index, so it must be at least as long as
                // nearestRelInf; both must have at most 3 entries.
                for (int i = 0; i < nearestRelInf.Length; i++)
                {
                    NearestName[i] = nearestRelInf[i];
                    NearestKm[i] = nearestRelInfKm[i];
                }
            }
        }

        /// <summary>
        /// No range check; caseIndex comes from the input field's array position in
        /// ProspectLinePrefab.BaseInit.
        /// </summary>
        internal void ApplyResourcesInAcreage(int caseIndex, float percentage)
        {
            ResInAcreageAppliedFor[caseIndex] = percentage;
        }
        
        public bool Equals(ProspectRowData other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Name == other.Name && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((ProspectRowData)obj);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(Name, Type);
        }
    }
    
    /// <summary>
    /// One reorderable work-program phase row whose three inputs edit a WorkProgramInfo.
    /// </summary>
    public class WorkProgramLinePrefab : MonoBehaviour, IRearrangableItem
    {
        [SerializeField] private TMP_Text _phaseText;
        [SerializeField] private DragHandler _dragHandler;
        [SerializeField] private Button _moveUpButton;
        [SerializeField] private Button _moveDownButton;
        [SerializeField] private TMP_InputField _durationInput;
        [SerializeField] private TMP_InputField _workProgramInput;
        [SerializeField] private Button _workProgramTemplatesButton;
        [SerializeField] private TMP_InputField _decisionInput;
        [SerializeField] private Button _decisionTemplatesButton;
        [SerializeField] private Button _removeButton;
        
        /// <summary>
        /// OnChanged gets a newly built WorkProgramInfo after each input edit. OnRemove fires from
        /// the remove button.
        /// </summary>
        public System.Action<WorkProgramInfo> OnChanged;
        public System.Action OnRemove;

        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        public Button MoveUpButton => _moveUpButton;
        public Button MoveDownButton => _moveDownButton;
        public DragHandler DragHandler => _dragHandler;

        /// <summary>
        /// Makes BaseInit run once per instance, so a reused line initialised again through InitUi
        /// does not stack listeners.
        /// </summary>
        private bool _baseInited;
        private static Popups.ListSelectionPopup _listSelectionPopup;

        /// <summary>
        /// Uses the static field if it is set; otherwise looks the popup up in the main canvas's
        /// popup container. All lines share that one popup.
        /// </summary>
        private static Popups.ListSelectionPopup ListSelectionPopup => _listSelectionPopup ?? AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupsContainer.GetPopup<Popups.ListSelectionPopup>();

        public WorkProgramLinePrefab BaseInit()
        {
            if (_baseInited)
                return this;

            _baseInited = true;
            
            _removeButton.onClick.AddListener(() => { OnRemove?.Invoke(); });
            
            foreach (var inputField in new[] { _durationInput, _workProgramInput, _decisionInput })
                inputField.onValueChanged.AddListener(InputChanged);
            
            // EnsureComponent adds an EventTrigger to the button if it has none. The popup then
            // calls back so it can be set up for this line's input.
            ListSelectionPopup.AddTrigger(
                _workProgramTemplatesButton.EnsureComponent<UnityEngine.EventSystems.EventTrigger>(), OnWorkProgramTemplatesOpened);
            ListSelectionPopup.AddTrigger(
                _decisionTemplatesButton.EnsureComponent<UnityEngine.EventSystems.EventTrigger>(), OnDecisionTemplatesOpened);
            
            return this;
        }
        
        public readonly string[] WorkProgramTemplates = new[]
        {
            "G&G studies", "Acquire 3D seismic", "Reprocess 3D", "Acquire new 3D seismic", "Acquire and reprocess 3D seismic", 
            "EM feasibility study", "Acquire EM data", "Drill (one) firm wildcat well", "Drill wildcat well", "Drill appraisal well", "Conceptual studies", "Prepare development plan"
        };
        
        public readonly string[] DecisionTemplates = new[]
        {
            "Acquire 3D seismic or Drop", "Acquire new 3D seismic or Drop", "Drill or Drop", "Concretize (BoK) or Drop", "Continuation (BoV) or Drop", "Submit PDO or Drop",
        };
        
        private WorkProgramData _data;
        
        /// <summary>
        /// Stores the wrapper, which may be null, and fills the inputs without notifying, so
        /// loading never fires OnChanged. The remove button is shown only when editing is allowed.
        /// </summary>
        public void Init(WorkProgramData data, bool allowEditing)
        {
            _data = data;
            if (data != null)
            {
                RefreshPhase();

                _durationInput.SetTextWithoutNotify(data.Data.DurationYear.ToString());
                _workProgramInput.SetTextWithoutNotify(data.Data.WorkProgram);
                _decisionInput.SetTextWithoutNotify(data.Data.Decision);
            }
            
            _removeButton.gameObject.SetActive(allowEditing);
            
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }
        
        public void SetTheme(IUiStyle style)
        {
            _phaseText.StyleText(TextType.Regular);
            
            _durationInput.StyleInputField(style, false);
            _workProgramInput.StyleInputField(style, false);
            _workProgramTemplatesButton.StyleButton(style, SelectableStyle.Icon, true);
            _decisionInput.StyleInputField(style, false);
            _decisionTemplatesButton.StyleButton(style, SelectableStyle.Icon, true);
            _moveUpButton.StyleButton(style, SelectableStyle.Dark);
            _moveDownButton.StyleButton(style, SelectableStyle.Dark);
            _removeButton.StyleButton(style, SelectableStyle.Icon, true);
        }
        
        /// <summary>
        /// The phase number is this line's 1-based position among the active WorkProgramLinePrefabs
        /// under the parent. The third active line shows "3". If this line is not found, the result
        /// is the count plus one.
        /// </summary>
        public void RefreshPhase()
        {
            int GetPhase()
            {
                int result = 1;
                foreach (var prefab in RectTr.parent.GetComponentsInChildren<WorkProgramLinePrefab>(false))
                {
                    if (prefab == this)
                        return result;
                    result++;
                }
                return result;
            }
            
            _phaseText.text = $"{GetPhase()}";
        }

        private void OnWorkProgramTemplatesOpened() => InitTemplatesPopup(WorkProgramTemplates, _workProgramInput);
        private void OnDecisionTemplatesOpened() => InitTemplatesPopup(DecisionTemplates, _decisionInput);

        /// <summary>
        /// Reconfigures the shared popup each time it opens. Clearing events first stops an earlier
        /// line's handler from writing into its own input.
        /// </summary>
        private void InitTemplatesPopup(string[] templates, TMP_InputField inputField)
        {
            ListSelectionPopup.RectTr.SetDeltaWidth(142);
            ListSelectionPopup.PreferredAlignment = Dorvorio.Core.Utils.Alignment.Right;
            
            ListSelectionPopup.SelectionInput.ClearEvents();
            ListSelectionPopup.SelectionInput.SetSelectionType(ListSelectionInput.SelectionType.SingleAndNone);
            ListSelectionPopup.SelectionInput.SetLayout(templates, ListSelectionInput.LayoutSettings.VerticalDefault);
            ListSelectionPopup.SelectionInput.OnSelectedChanged = (item, isSelected) =>
            {
                if (isSelected && item != null)
                    inputField.text = item.Label;
            };

            // Preselects a template that matches the current text regardless of case; for example,
            // "drill or drop" selects "Drill or Drop".
            if (inputField.text.IsNullOrEmpty() == false)
            {
                string inputLower = inputField.text.ToLower();
                var existingOption = ListSelectionPopup.SelectionInput.LayoutItems.FirstOrDefault(i => i.Label.ToLower() == inputLower);
                if (existingOption != null)
                    ListSelectionPopup.SelectionInput.SetSelected(existingOption);
            }
        }

        /// <summary>
        /// Needs Init to have run with non-null data, since _data is dereferenced. GetData is
        /// called twice, so the wrapper and the listener get separate instances.
        /// </summary>
        private void InputChanged(string a)
        {
            _data.Data = GetData();
            OnChanged?.Invoke(GetData());
        }
        public WorkProgramInfo GetData()
        {
            // The phase here is the sibling index plus 1, counting inactive siblings too, unlike
            // RefreshPhase. A duration that does not parse, such as "" or "2.5", becomes 0.
            return new WorkProgramInfo(RectTr.GetSiblingIndex() + 1, ParseInt(_durationInput.text), _workProgramInput.text, _decisionInput.text);
        }

        public void SetIsGrabbedVisuals(bool isGrabbed)
        {
            //nothing
        }

        /// <summary>
        /// Clears without notifying, so a pooled line pushes no empty data to its old handlers.
        /// </summary>
        public void OnReturnedToPool()
        {
            foreach (var inputField in new[] { _durationInput, _workProgramInput, _decisionInput })
                inputField.SetTextWithoutNotify(string.Empty);
        }
        
        /// <summary>
        /// Integer style allows surrounding whitespace and a leading sign, so " 4 " gives 4 and
        /// "-3" gives -3. The invariant culture keeps parsing the same on every locale.
        /// </summary>
        private int ParseInt(string text, int fallback = 0)
        {
            if (!System.Int32.TryParse(
                    text,
                    System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out int num)) return fallback;
            return num;
        }
    }

    /// <summary>
    /// Always use this class instead of passing on a WorkProgramInfo from dorvorio-server
    /// </summary>
    public class WorkProgramData
    {
        /// <summary>
        /// Mutable, so a line and the wrapper's holder share one reference. Each edit replaces
        /// Data, and anyone holding the wrapper sees the latest values.
        /// </summary>
        public WorkProgramInfo Data { get; set; }
        
        public WorkProgramData(WorkProgramInfo data)
        {
            Data = data;
        }
    }
    
    /// <summary>
    /// Binds each WorkProgramData item to a WorkProgramLinePrefab through InitUi and turns per-line
    /// events into layout-level events.
    /// </summary>
    public class WorkProgramRearrangableLayout : AbstractRearrangableLayout<WorkProgramData, WorkProgramLinePrefab>
    {
        /// <summary>
        /// Only stored here. Lines pick up the flag when InitUi next runs for them.
        /// </summary>
        private bool _allowEditing;
        
        public System.Action OnDataChanged;
        public System.Action<WorkProgramData> OnRemove;
        
        public void SetAllowEditing(bool allowEditing)
        {
            _allowEditing = allowEditing;
        }

        protected override WorkProgramLinePrefab InitUi(WorkProgramLinePrefab ui, WorkProgramData item)
        {
            // BaseInit is idempotent, so a reused line can pass through here again safely.
            ui.BaseInit().Init(item, _allowEditing);
            // Handlers are assigned, not added, so a reused line drops those bound to its previous
            // item. The changed info is discarded, and listeners re-read the wrappers.
            ui.OnChanged = _ => OnDataChanged?.Invoke();
            // Captures the item so a removal reports the data wrapper, not the line.
            ui.OnRemove = () => OnRemove?.Invoke(item);
            
            return ui;
        }
        
        public void SetTheme(IUiStyle style)
        {
            // Restyles every line the layout currently holds.
            foreach (var line in LayoutUiItems)
                line.SetTheme(style);
        }
    }
}
