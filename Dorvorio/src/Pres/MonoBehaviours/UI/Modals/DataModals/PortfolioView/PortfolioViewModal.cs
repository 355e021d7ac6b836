/*
 * Shows production, cash-flow and emissions forecasts for a set of map objects in one modal, with
 * an asset hierarchy on the left and an ownership panel on the right. OpenAndLoad or a scenario
 * chosen in the overlay leads to Load, which creates one AssetData per asset and asks the data
 * managers for profile sets, profiles and licensees; each callback retries up to MaxLoadRetries
 * times and then updates that asset's loading flags. Every change in a loading flag reaches
 * SetIsLoading, and once no asset is loading, InitializePlotData picks the tabs that have data and
 * builds per-asset plot models in RefreshPlotData and RefreshCompanyPlotData. RedrawPlot runs on a
 * short shared timer and merges those models according to the active stacking type and the
 * selected companies. Legend selections are stored per tab and per selection type in
 * _savedPlotSelection, and _pauseSaveLegend keeps the code's own selection changes out of that
 * store.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Portfolio;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Graphs;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using Dorvorio.Shared.Models.ProductionProfiles;
using Michsky.UI.ModernUIPack;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;
using AssetLicensees = Dorvorio.Shared.Models.Generic.Assets.AssetLicensees;
using ListSelectionInput = Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using MainCanvasUtility = Dorvorio.Pres.MonoBehaviours.UI.Canvases.MainCanvasUtility;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    /// <summary>
    /// Keys all loaded data by MapObject in _assetData and shares ProfileSetState objects between
    /// assets through _profileSets. Most refreshes are queued through InputHandler under fixed ids
    /// (next frame, or a 0.2 s timer for redraws), so one user action can trigger several Dirty
    /// calls and still lead to a single scheduled rebuild.
    /// </summary>
    public class PortfolioViewModal : ModalBase
    {
        public const string SH = "Portfolio view";
        
        /// <summary>
        /// Joins the names of the loaded assets in dictionary order, so assets "A" and "B" give "A,
        /// B". With no assets loaded the header is an empty string.
        /// </summary>
        public override string ModalHeader => string.Join(", ", _assetData.Keys.Select(a => a.Name));
        public override string ModalSubHeader => SH;
        public override Vector2 ModalSize => new Vector2(862, 560);
        public override bool AllowFullscreenStretch => true;
        public const float Sm3ToBoe = 6.2898f;
        public const float DaysInYear = 365.25f;

        /// <summary>
        /// Load still loads every asset above this count and only shows a warning popup: 51 assets
        /// give the warning, 50 do not.
        /// </summary>
        private const int MaxStableAssetCount = 50;

        /// <summary>
        /// Rebuilt on every access. The sprites are assigned in SetTheme, so the menu shows its
        /// icons only after the theme has been applied; the scenario entries call the overlay
        /// directly.
        /// </summary>
        public override IMenuRow[] Options => new IMenuRow[]
        {
            new LabeledAction("Export to Excel", _exportSprite, ExportExcel),
            new MenuRowSpacing(MenuRowSpacingType.SeparatorLine),
            new LabeledAction("Save scenario", _saveSprite, _overlay.ShowSaveScenario),
            new LabeledAction("Load scenario", _loadSprite, _overlay.ShowAndLoadScenarios)
        };

        /// <summary>
        /// The numeric values are the indices of the matching tabs in _plotTypeTabController.Tabs;
        /// GetTabName and GetTabIndex convert between these indices and the tab name strings used
        /// everywhere else.
        /// </summary>
        private enum TabType
        {
            Production = 0,
            CashFlow = 1,
            Emissions = 2
        }

        /// <summary>
        /// Set by RefreshHasLicenseeData and reset in Clear. Init subscribes the licensee panel
        /// visuals, the stacking options and the company plot rebuild to its changes, so setting
        /// Value has side effects well beyond this field.
        /// </summary>
        private readonly BoolWatchable _hasOwnershipData = new BoolWatchable();
        private const string ProductionName = "Production";
        private const string CashFlowName = "Cash flow";
        /// <summary>
        /// TextMeshPro rich text: the superscript tags render the 3 raised and smaller in the axis
        /// label and unit.
        /// </summary>
        public const string MillSm3oe = "mill. Sm<sup><size=16>3</size></sup> o.e.";
        private const string CfLabel = "MNOK forecast real term, historical nominal";
        private const string CfUnit = "MNOK";
        private const string EmissionsName = "Emissions";
        private const string EmissionsUnit = "mill. tonnes";

        /// <summary>
        /// One entry per loaded asset, added in sorted order by Load and emptied by Clear. Its keys
        /// feed the header, the saved scenario settings and every plot rebuild, and every AssetData
        /// is disposed before it leaves this dictionary.
        /// </summary>
        private readonly Dictionary<MapObject, AssetData> _assetData = new Dictionary<MapObject, AssetData>();
        /// <summary>
        /// Profile-set states shared across assets: OnProfileSetsLoaded keeps one state per set
        /// ContentId and adds each asset that received that set to the state's Assets list.
        /// </summary>
        private readonly List<ProfileSetState> _profileSets = new List<ProfileSetState>();

        /// <summary>
        /// Names of the tabs that have data, always in TabType order. The field is null after Clear
        /// and until InitializePlotData runs, and several methods return early while it is empty.
        /// </summary>
        private string[] _plotTabs;
        /// <summary>
        /// Name of the tab being shown. It selects which per-asset model array RedrawPlot reads and
        /// which saved legend selection is used.
        /// </summary>
        private string _currentPlotTab;

        [SerializeField] private PortfolioViewOverlay _overlay;
        [SerializeField] private UIManagerProgressBarLoop _loadingBar;
        [SerializeField] private TMP_Text _messageText;
        /// <summary>
        /// While loading or while an error is shown, RefreshIsInteractable hides these faders,
        /// which Init sets to 0.5 alpha with raycasts following visibility. The controls therefore
        /// stay visible but cannot be clicked.
        /// </summary>
        [SerializeField] private FadeableElement[] _inputFaders;

        [Header("Hierarchy")]
        [SerializeField] private FadeableElement _hierarchySidebarFader;
        [SerializeField] private UnityEngine.UI.Button _showHierarchySidebarToggle;
        [SerializeField] private Image _showHierarchySidebarArrow;
        [SerializeField] private Image _hierarchySidebarBorder;
        [SerializeField] private RadioButtonGroup _rearrangeHierarchyButtonGroup;
        [SerializeField] private UnityEngine.UI.Button _selectAllDataButton;
        [SerializeField] private UnityEngine.UI.Button _selectNoDataButton;
        [SerializeField] private PortfolioViewHierarchy _hierarchy;
        /// <summary>
        /// Shown only while the hierarchy sidebar is expanded (SetHierarchyExpanded).
        /// </summary>
        [SerializeField] private FadeableElement[] _hideHierarchyFaders;

        [Header("Plot")]
        [SerializeField] private RectTransform _mainContainer;
        [SerializeField] private TabsController _plotTypeTabController;
        [SerializeField] private AxisPlotRenderer _mainPlotRenderer;
        [SerializeField] private RectTransform _plotControlsContainer;
        [SerializeField] private RadioButtonGroup _unitRadioButtonGroup;
        [SerializeField] private TMP_Text _stackOptionsGroupLabel;
        [SerializeField] private RadioButtonGroup _stackOptionsGroup;
        [SerializeField] private TMP_Text _phaseText;
        [SerializeField] private UnityEngine.UI.Button _stackByCompanyButton;
        [SerializeField] private UnityEngine.UI.Button _stackByFieldButton;
        [SerializeField] private UnityEngine.UI.Button _stackByTypeButton;

        [Header("Ownership")]
        [SerializeField] private UnityEngine.UI.Button _showLicenceesButton;
        [SerializeField] private RectTransform _showLicenceesButtonArrow;
        [SerializeField] private OwnershipUi _licenceesUi;
        /// <summary>
        /// Shown only while the licensee panel is open (SetLicenceesVisible).
        /// </summary>
        [SerializeField] private FadeableElement[] _hideLicenceesFaders;

        [Header("Quanorenn")]
        [SerializeField] private QuanorennAttribution _quanorennAttribution;
        [SerializeField] private UnityEngine.UI.Button _formulasButton;
        [SerializeField] private FadeableElement _formulasFader;
        [SerializeField] private TableRenderer _formulasTable;
        [SerializeField] private TMP_Text _formulasSummary;

        [Space]
        [Header("Prefabs")]
        [SerializeField] private HierarchyItemUi _hierarchyItemUiPrefab;

        [Header("Stylables")]
        [SerializeField] private TMP_Text[] _text;
        [SerializeField] private Image[] _borders;

        [Header("Sprites")]
        private Sprite _exportSprite;
        private Sprite _saveSprite;
        private Sprite _loadSprite;
        [SerializeField] private Sprite _licenceesVisibleButtonShape;
        [SerializeField] private Sprite _licenceesHiddenButtonShape;

        /// <summary>
        /// With one asset the default stacking is by type instead of by field (DrawAssets).
        /// </summary>
        private bool SingleAssetView => _assetData.Count == 1;

        /// <summary>
        /// One slot per plot tab and selection type, appended in InitializePlotData. A slot whose
        /// Selection is null has not been filled yet and gets the default selection on first read.
        /// </summary>
        private readonly List<PlotSelection> _savedPlotSelection = new List<PlotSelection>();

        private Dorvorio.Pres.MonoBehaviours.UI.Components.DelayedBool _showFormulasDelay; // Delayed to give player time to mouse over formulas table

        private readonly BoolWatchable _formulaButtonHovered = new BoolWatchable();
        private readonly BoolWatchable _formulaContentHovered = new BoolWatchable();

        /// <summary>
        /// Stacking buttons offered at the moment, in company, field, type order but only those
        /// that apply. _stackOptionsGroup.Value indexes this array, so the same index can mean a
        /// different stacking type after RefreshStackingOptions rebuilds it.
        /// </summary>
        private UnityEngine.UI.Button[] _currentStackingButtons;

        /// <summary>
        /// Remembered legend selection for one combination of tab and selection mode. The pair is
        /// matched by GetPlotSelectionObject.
        /// </summary>
        private class PlotSelection
        {
            public string Tab;
            public ListSelectionInput.SelectionType SelectionType;
            /// <summary>
            /// Null until first saved or read; GetSavedLegendSelection replaces null with the
            /// default selection and keeps it.
            /// </summary>
            public IEnumerable<ColorLabelPair> Selection;
            public PlotSelection(string tab, ListSelectionInput.SelectionType selectionType)
            {
                Tab = tab;
                SelectionType = selectionType;
            }
        }

        /// <summary>
        /// The order matters: RefreshUnit adds 1 to the radio index, so radio 0 gives kboepd and
        /// radio 1 gives millSm3oe. None makes GetUnitConversionRate return 1.
        /// </summary>
        public enum HcUnit
        {
            None,
            kboepd,
            millSm3oe
        }

        /// <summary>
        /// Picks how series are combined: per licensee company, per asset (Linear stacking) or per
        /// series type (SeriesName stacking). See SetStackingType.
        /// </summary>
        public enum DataStackingType
        {
            Company = 0,
            Asset = 1,
            Phase = 2,
        }

        /// <summary>
        /// True when at least one asset has a non-empty share list in which any entry reports
        /// HasData. Assigning Value fires the handlers wired in Init.
        /// </summary>
        private void RefreshHasLicenseeData()
        {
            _hasOwnershipData.Value = _assetData.Values.Select(d => d.Shares)
                .HasAny(s => s.HasContent() && s.Any(x => x.HasData.Value));
        }

        /// <summary>
        /// Sidebar widths used by SetHierarchyExpanded. Expanded outside fullscreen the sidebar is
        /// 160 wide and the main container starts at 160 + 16 = 176.
        /// </summary>
        private readonly float _assetQuickViewWidth = 160;
        private readonly float _assetQuickViewFullscreenWidth = 220;
        private readonly float _assetQuickViewCollapsedWidth = 20;
        private readonly float _licenceesWidth = 124;
        private readonly float _mainContainerSpacing = 16;

        /// <summary>
        /// Plain flags that mirror what the UI currently shows. _isLoading and _hasError gate
        /// interactivity, tabs and several refreshes.
        /// </summary>
        bool _hierarchyIsExpanded;
        bool _licenceesVisible;
        bool _isLoading;
        bool _hasContent;
        bool _hasError;

        /// <summary>
        /// Scratch list used only to build _plotTabs; it is cleared before and after use.
        /// </summary>
        readonly List<string> _tabCache = new List<string>();
        
        /// <summary>
        /// Reusable buffers that avoid per-frame allocations. Their contents are only valid until
        /// the next call that uses them, which is why methods return ToArray copies rather than the
        /// lists themselves.
        /// </summary>
        private readonly List<Vector2> _pointsCache = new List<Vector2>();
        private readonly List<AxisGraphModel.SeriesModel> _seriesModelsCache = new List<AxisGraphModel.SeriesModel>();
        private readonly List<ProfileState> _profilesCache = new List<ProfileState>();
        private readonly List<ILabelPair> _tooltipCache = new List<ILabelPair>();
        private readonly List<string> _typeCache = new List<string>();

        /// <summary>
        /// Overwritten with None in Init and set back to kboepd by InitializePlotData before the
        /// first plot.
        /// </summary>
        private HcUnit _hcUnit = HcUnit.kboepd;
        /// <summary>
        /// While true, SaveLegendSelection does nothing. It is set around changes the code makes to
        /// the legend itself, so that only user choices are stored in _savedPlotSelection.
        /// </summary>
        bool _pauseSaveLegend;
        /// <summary>
        /// Last legend selection handled by LegendChanged; an equal selection arriving again is
        /// ignored, which avoids rebuilding company data twice for the same state.
        /// </summary>
        private ColorLabelPair[] _appliedLegend;
        /// <summary>
        /// Per-unit, per-series-type multipliers read by GetUnitConversionRate. For example, an NGL
        /// value of 2 in kboepd plots as 2 × 32.719017 = 65.438034, and in millSm3oe as 2 × 1.9 =
        /// 3.8. A type missing from this table gets a multiplier of 1.
        /// </summary>
        private readonly UnitConversion[] _unitConversion = new UnitConversion[]
        {
            new UnitConversion(HcUnit.kboepd, "Oil", 17.220535f),
            new UnitConversion(HcUnit.kboepd, "Gas", 17.220535f),
            new UnitConversion(HcUnit.kboepd, "Cond", 17.220535f),
            new UnitConversion(HcUnit.kboepd, "NGL", 32.719017f),
            new UnitConversion(HcUnit.kboepd, "Summary", 17.220535f),
            new UnitConversion(HcUnit.millSm3oe, "Oil", 1.0f),
            new UnitConversion(HcUnit.millSm3oe, "Gas", 1.0f),
            new UnitConversion(HcUnit.millSm3oe, "Cond", 1.0f),
            new UnitConversion(HcUnit.millSm3oe, "NGL", 1.9f),
            new UnitConversion(HcUnit.millSm3oe, "Summary", 1.0f),
        };
        
        /// <summary>
        /// Built in SetTheme from the theme icon colour. Legend items are matched against it with
        /// Equals, Contains and Except, so the legend's Summary entry has to carry the same colour,
        /// which is why SetTheme recolours existing Summary entries too.
        /// </summary>
        ColorLabelPair _summaryItem;
        private Color _summaryColor;
        private readonly List<UnityEngine.UI.Button> _stackOptionsCache = new List<UnityEngine.UI.Button>();

        /// <summary>
        /// Re-entry guard for TypeSelectionChanged and TryFixSelection. Both change the legend
        /// selection, and that change raises the same selection events again.
        /// </summary>
        bool _stopRecursive;
        
        /// <summary>
        /// One row of the _unitConversion table: the multiplier applied to series of Type when Unit
        /// is active.
        /// </summary>
        internal class UnitConversion
        {
            public readonly HcUnit Unit;
            public readonly string Type;
            public readonly float Formula;

            public UnitConversion(HcUnit unit, string type, float formula)
            {
                Unit = unit;
                Type = type;
                Formula = formula;
            }
        }

        /// <summary>
        /// Wires every UI event once. Closing the modal runs Clear, ownership data turning on
        /// builds company data and opens the licensee panel, legend and stacking changes queue
        /// rebuilds, and overlay save and load events reach SaveCurrentScenario and
        /// LoadFromScenario.
        /// </summary>
        public override void Init()
        {
            // Asynchronous request. The result is used only as an argument to the Excel export,
            // and on failure the field keeps its previous value.
            DataManagerFactory.GetJallatorLicenceManager().GetJallatorProperties(InitJallatorProperties);
            
            // Every close resets data, plot models, errors and any pending scenario.
            IsOpen.OnFalse += Clear;

            _rearrangeHierarchyButtonGroup.InspectorInit();
            _rearrangeHierarchyButtonGroup.OnValueChanged += (type) => { RearrangeAssets((HierarchyType) type); };
            _showHierarchySidebarToggle.onClick.AddListener(ToggleHierarchyExpanded);
            _hierarchySidebarFader.HiddenAlpha = 0.5f;
            _selectAllDataButton.onClick.AddListener(_hierarchy.SetAllDataSelected);
            _selectNoDataButton.onClick.AddListener(_hierarchy.SetNoDataSelected);

            _stackOptionsGroup.Init(new[]
            {
                _stackByCompanyButton,
                _stackByFieldButton,
                _stackByTypeButton
            });
            // The new stacking value is applied on the next frame through RefreshStacking.
            _stackOptionsGroup.OnValueChanged += _ => DirtyStacking();
            // Start with the licensee panel and company stacking hidden, without a tween, until
            // ownership data arrives.
            SetHasLicenseeDataVisuals(false);
            SetLicenceesVisible(false, tween: false);
            // OnChanged passes the new bool, so the licensee panel visuals follow the ownership
            // flag in both directions.
            _hasOwnershipData.OnChanged += SetHasLicenseeDataVisuals;
            _hasOwnershipData.OnValueChanged += DirtyStackingOptions;
            // Runs only when ownership data appears: company series are built at once and the
            // licensee panel slides open.
            _hasOwnershipData.OnTrue += () =>
            {
                RefreshCompanyPlotData();
                SetLicenceesVisible(true, tween: true);
            };
            _licenceesUi.Init();
            // Changing the ownership source or the selected licensees rebuilds both kinds of plot
            // model, because company shares scale the element series too (GetGraphsByCompanies).
            _licenceesUi.Source.OnValueChanged += RefreshOwnershipSource;
            _licenceesUi.LicenseeSelectionInput.OnSelectionChanged += LicenseeSelectionChanged;
            _showLicenceesButton.onClick.AddListener(ToggleLicenceesVisible);
            
            // The renderer passes every tooltip through TryOverridePlotTooltip, which regroups
            // rows by asset or phase.
            _mainPlotRenderer.TryOverrideTooltip = TryOverridePlotTooltip;
            _mainPlotRenderer.PlotLegendSelection.IgnoreColorAlpha = true;
            _mainPlotRenderer.PlotLegendSelection.OnSelectedChanged += TypeSelectionChanged;
            _mainPlotRenderer.PlotLegendSelection.OnSelectionChanged += _ => DirtyLegendChanged();

            // Conversion factors stay at 1 until InitializePlotData calls SetUnit(kboepd).
            _hcUnit = HcUnit.None;
            _unitRadioButtonGroup.InspectorInit();
            // The radio index is mapped to an HcUnit in RefreshUnit.
            _unitRadioButtonGroup.OnValueChanged += index => RefreshUnit();

            // Each hover watchable is set from its own element, so the formulas stay visible while
            // the pointer moves from the button onto the table.
            _formulasButton.EnsureComponent<EventTrigger>().SetHoverEvents(_formulaButtonHovered.Set);
            _formulasFader.EnsureComponent<EventTrigger>().SetHoverEvents(_formulaContentHovered.Set);
            _formulaButtonHovered.OnValueChanged += RefreshFormulasVisible;
            _formulaContentHovered.OnValueChanged += RefreshFormulasVisible;

            // Tab indices map to TabType. Tabs not in the current _plotTabs are ignored, which
            // covers events raised before data is initialised.
            _plotTypeTabController.OnTabChanged += index =>
            {
                string tabName = GetTabName(index);
                if (_plotTabs != null && tabName != null && _plotTabs.Contains(tabName))
                {
                    SetTabType(tabName, false);
                }
            };

            // Half alpha plus raycasts matching visibility: hidden inputs stay faintly visible but
            // take no clicks.
            foreach (FadeableElement inputFader in _inputFaders)
            {
                inputFader.RaycastSettings = FadeableElement.RaycastSetting.MatchVisibility;
                inputFader.HiddenAlpha = 0.5f;
            }

            // The scenario overlay starts hidden. Its save and load events are the only way
            // scenarios reach this modal.
            _overlay.BaseInit();
            _overlay.gameObject.SetActive(false);
            _overlay.OnSaveScenario += SaveCurrentScenario;
            _overlay.OnLoadScenario += LoadFromScenario;
        }

        /// <summary>
        /// Inverse of GetTabIndex: 1 gives "Cash flow", and any index outside TabType gives null.
        /// </summary>
        private static string GetTabName(int index)
        {
            switch ((TabType) index)
            {
                case TabType.Production: return ProductionName;
                case TabType.CashFlow: return CashFlowName;
                case TabType.Emissions: return EmissionsName;
                default: return null;
            }
        }

        /// <summary>
        /// Maps a tab name to its TabType index, for example "Emissions" gives 2. Unknown or null
        /// names give -1, which callers check before indexing Tabs.
        /// </summary>
        private static int GetTabIndex(string tab)
        {
            switch (tab)
            {
                case ProductionName: return (int) TabType.Production;
                case CashFlowName: return (int) TabType.CashFlow;
                case EmissionsName: return (int) TabType.Emissions;
                default: return -1;
            }
        }

        /// <summary>
        /// Keeps the properties only on success; they are later passed unchanged to
        /// ExportScenarioToExcel.
        /// </summary>
        private void InitJallatorProperties(JallatorProperties props, bool success)
        {
            if(!success) return;
            _jallatorProperties = props;
        }

        /// <summary>
        /// Applies the theme to every child control, then refreshes anything that holds theme
        /// colours itself. This includes the sprites for Options, the Summary colour and the
        /// Summary legend entry, followed by a queued plot data rebuild.
        /// </summary>
        public override void SetTheme(IUiStyle style)
        {
            _exportSprite = style.UiIcons.Export;
            _saveSprite = style.UiIcons.SaveToCloud;
            _loadSprite = style.UiIcons.Graphs;

            _showHierarchySidebarToggle.SetSelectableColors(SelectableStyle.Standard);
            _showLicenceesButton.SetSelectableColors(SelectableStyle.Standard);
            _hierarchySidebarBorder.StyleBorder(style);
            
            _rearrangeHierarchyButtonGroup.SetTheme(style);
            _hierarchy.StyleTableView(style);
            
            _selectAllDataButton.StyleButton(style, SelectableStyle.Dark);
            _selectNoDataButton.StyleButton(style, SelectableStyle.Dark);

            _licenceesUi.SetTheme(style);
            
            _plotTypeTabController.SetTheme(style);
            _unitRadioButtonGroup.SetTheme(style);
            _mainPlotRenderer.SetTheme(style);
            
            _stackOptionsGroupLabel.StyleText(TextType.Regular);
            _stackOptionsGroup.SetTheme(style);

            _formulasButton.StyleButton(style, SelectableStyle.Dark);
            _formulasFader.GetComponent<Image>().color = style.UiDark;
            _formulasTable.SetTheme(style);
            _formulasSummary.StyleText(TextType.Regular);
            
            _loadingBar.StyleProgressBarSubtile(style);
            _messageText.StyleText(TextType.Regular);
            
            _overlay.SetTheme(style);

            _text.StyleText(TextType.Regular);
            _borders.StyleBorders(style);

            _summaryColor = style.IconColor;
            _summaryItem = new ColorLabelPair("Summary", _summaryColor);
            
            // Swaps the colour of every "Summary" entry in the given array for the new theme
            // colour and returns the same array. Callers pass copies made with ToArray, so the
            // legend's own lists are not touched.
            ColorLabelPair[] ApplyTheme(ColorLabelPair[] items)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    ColorLabelPair p = items[i];
                    if (p.Label == "Summary") items[i] = new ColorLabelPair(p.Label, _summaryColor);
                }

                return items;
            }
            
            // Only the production tab has a Summary series. Its legend is cleared and rebuilt so
            // the entry shows the new colour while the same items stay selected.
            if (_currentPlotTab == ProductionName)
            {
                ColorLabelPair[] currentItems = ApplyTheme(_mainPlotRenderer.PlotLegendSelection.LayoutItems.ToArray());
                ColorLabelPair[] currentSelection = ApplyTheme(_mainPlotRenderer.PlotLegendSelection.Selection.ToArray());

                _mainPlotRenderer.PlotLegendSelection.Clear();
                _mainPlotRenderer.PlotLegendSelection.SetLayout(currentItems);
                _mainPlotRenderer.PlotLegendSelection.SetSelected(currentSelection, false);
                
                // Redraws after 0.2 s, once the rebuilt legend is in place.
                InputHandler.Instance.CallTimer(.2f, _mainPlotRenderer.DirtyPlot);
            }
            
            DirtyPlotData();
        }
        
         
        /// <summary>
        /// Opens or reuses the modal, clears any earlier assets, hides the scenario overlay and
        /// starts loading the given objects.
        /// </summary>
        public static void OpenAndLoad(params MapObject[] mapObjects)
        {
            PortfolioViewModal modal = AppManagers.UiManager.Instance.Canvases.MainCanvas.ModalsContainer.Open<PortfolioViewModal>();
            modal.Clear();
            modal._overlay.Hide();
            modal.Load(mapObjects);
        }

        /// <summary>
        /// Opens the modal empty and shows the scenario list. Loading then continues through the
        /// overlay's OnLoadScenario event in LoadFromScenario.
        /// </summary>
        public static void OpenByScenario()
        {
            PortfolioViewModal modal = AppManagers.UiManager.Instance.Canvases.MainCanvas.ModalsContainer.Open<PortfolioViewModal>();
            modal.Clear();
            modal._overlay.ShowAndLoadScenarios();
        }

        private bool HasPendingScenario => _pendingScenario != null;
        /// <summary>
        /// Scenario whose hierarchy and ownership settings wait for loading to finish.
        /// InitializePlotData applies it and clears it.
        /// </summary>
        private Scenario _pendingScenario;
        private JallatorProperties _jallatorProperties;
        private bool _hasPlottableData;
        private bool _hasProdData;
        private bool _hasCfData;
        private bool _hasEmissionsData;
        private bool _isProductionTab;

        private void ClearPendingScenario()
        {
            _pendingScenario = null;
        }

        /// <summary>
        /// Resolves the scenario's asset references and loads them. References that resolve to null
        /// are dropped, and a scenario with no usable assets shows an error, resets the modal and
        /// returns to the scenario list.
        /// </summary>
        private void LoadFromScenario(Scenario scenario)
        {
            _overlay.Hide();

            _pendingScenario = scenario;

            // Assets?. gives null when the scenario has no asset list, and HasContent treats null
            // and empty alike.
            MapObject[] assets = scenario.Settings.Assets?.Select(id => id.Reference).Where(r => r != null).ToArray();
            if (!HasPendingScenario || !assets.HasContent())
            {
                string message = "Can't rebuild scenario: " + scenario.Name;
                Debug.LogError(message);
                AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupNotification.SetMessage(message, MainCanvasUtility.ActionType.Error);
                ClearPendingScenario();
                Clear();
                _overlay.ShowAndLoadScenarios();
                return;
            }

            Load(assets);
        }

        /// <summary>
        /// Replaces all loaded data with the given assets. It disposes the old AssetData, creates
        /// fresh state per asset, redraws the hierarchy and plot frame, and starts the profile-set
        /// and licensee requests for each asset. Results arrive through the On...Loaded callbacks.
        /// </summary>
        private void Load(MapObject[] assets)
        {
            // Only a warning; loading continues regardless of the count.
            if (assets.Length > MaxStableAssetCount)
            {
                AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupNotification.SetMessage(
                    "You've just added a lot of assets to Portfolio view. Very large amounts of data is likely to be slow and unstable");
            }

            // Sorts the caller's array in place with MapObject.CompareTo, so assets enter
            // _assetData in sorted order.
            assets.Sort((m1, m2) => m1.CompareTo(m2));

            // Old entries are disposed before the dictionary is cleared, so they can no longer
            // call back into this modal.
            foreach (AssetData old in _assetData.Values)
            {
                old.Dispose();
            }

            _assetData.Clear();
            _profileSets.Clear();
            foreach (MapObject asset in assets)
            {
                AssetData data = new AssetData(asset);
                // Every change in an asset's loading state recomputes the modal-wide loading
                // state, which is how finished loads eventually reach InitializePlotData.
                data.IsLoading.OnValueChanged += RefreshIsLoading;
                _assetData.Add(asset, data);
            }

            RefreshHierarchyVisible();
            RefreshIsLoading();

            RedrawHierarchy();

            // resetPlot clears the renderer and licensee panel before any new data is plotted.
            DrawAssets(assets, true);

            foreach (MapObject asset in _assetData.Keys)
            {
                AssetData a = _assetData[asset];
                // The flags are set before the requests start because each callback discards
                // results for assets whose matching flag is already false.
                a.IsLoadingProfiles.Value = true;
                a.IsLoadingShares.Value = true;

                LoadProfileSets(asset);
                LoadLicensees(asset);
            }
        }

        /// <summary>
        /// Rebuilds the hierarchy from all assets and the shared profile sets, and hides the
        /// sidebar and plot controls when no asset is loaded.
        /// </summary>
        private void RedrawHierarchy()
        {
            AssetData[] assets = _assetData.Values.ToArray();
            _hierarchy.InitLayout(assets, _profileSets);
            SetHasAnyContent(assets.HasContent());
        }

        /// <summary>
        /// The request carries no asset. The asset is captured in the callback so the returned sets
        /// are attached to it, which means each loaded asset issues the same request.
        /// </summary>
        private void LoadProfileSets(MapObject asset)
        {
            DataManagerFactory.GetPortfolioManager().GetAvailableProfileSets((sets, success) => OnProfileSetsLoaded(asset, sets, success));
        }
        
        /// <summary>
        /// Profiles for one asset. The callback again carries the asset.
        /// </summary>
        private void LoadProfiles(MapObject asset)
        {
            DataManagerFactory.GetPortfolioManager().GetProductionProfilesForMapObject(asset, (model, profileLoadSuccess) => OnProductionProfilesLoaded(asset, model, profileLoadSuccess));
        }

        private void LoadLicensees(MapObject asset)
        {
            DataManagerFactory.GetLicenseeManager().GetLicenseesForMapObject(asset, (licensees, success) => OnLicenseesLoaded(asset, licensees, success));
        }

        /// <summary>
        /// Retries are counted per asset and per request kind. A request that keeps failing runs
        /// once plus 5 retries, 6 times in all, and then its loading flag is cleared so the modal
        /// can finish loading without it.
        /// </summary>
        private const int MaxLoadRetries = 5;
        
        /// <summary>
        /// Handles one asset's profile sets. On success the sets are sorted by name, matched to
        /// shared ProfileSetState objects by ContentId (new states are created when missing),
        /// linked to the asset, and then the asset's profiles are requested. Profile loading
        /// therefore always follows profile-set loading.
        /// </summary>
        private void OnProfileSetsLoaded(MapObject asset, ProfileSet[] profileSets, bool success)
        {
            // Ignores callbacks for assets no longer loaded or no longer loading, for example
            // after Clear or after a new Load.
            if (!_assetData.TryGetValue(asset, out AssetData data)) return;
            if (!data.IsLoadingProfiles) return;

            if (!success)
            {
                Debug.LogError($"Failed loading profile sets: {asset}. Retries: {data.ProfileSetsLoadRetries}");

                // Keeps IsLoadingProfiles true while retrying, so the modal stays in its loading
                // state.
                if (data.ProfileSetsLoadRetries < MaxLoadRetries)
                {
                    data.ProfileSetsLoadRetries++;
                    LoadProfileSets(asset);
                }
                else
                {
                    data.IsLoadingProfiles.Value = false;
                }
                return;
            }

            // When the request succeeds but returns no sets, profiles are marked as not loading.
            if (!profileSets.HasContent())
            {
                data.IsLoadingProfiles.Value = false;
                return;
            }

            ProfileSetState[] states = profileSets
                .OrderBy(s => s.Name).ToArray().Select(profileSet =>
                {
                    // Assets that share a set share one state object, so the hierarchy shows the
                    // set once with several assets under it.
                    ProfileSetState state = _profileSets.FirstOrDefault(s => s.Set.ContentId == profileSet.ContentId);
                    if (state == null)
                    {
                        state = new ProfileSetState(profileSet);
                        _profileSets.Add(state);
                    }

                    state.Assets.Add(data);
                    return state;
                }).ToArray();
            
            // The states become the keys of data.Profiles, which OnProductionProfilesLoaded later
            // uses to find each profile's parent set.
            data.AssignProfileSets(states);
            
            LoadProfiles(asset);
            RedrawHierarchy();
        }

        /// <summary>
        /// Attaches one asset's profiles to their parent sets, subscribes to their active and
        /// risking changes, marks the sets loaded, and refreshes stacking options and the
        /// hierarchy. The final IsLoadingProfiles change can end the loading phase and start
        /// InitializePlotData.
        /// </summary>
        private void OnProductionProfilesLoaded(MapObject asset, ProductionProfile[] models, bool success)
        {
            if (!_assetData.TryGetValue(asset, out AssetData data)) return;
            if (!data.IsLoadingProfiles) return;

            // Set on every failed attempt, including those that are retried, and cleared again by
            // a later success.
            data.HasError.Value = !success;
            if (!success)
            {
                Debug.LogError($"Failed loading profiles: {asset}. Retries: {data.ProfilesLoadRetries}");

                if (data.ProfilesLoadRetries < MaxLoadRetries)
                {
                    data.ProfilesLoadRetries++;
                    LoadProfiles(asset);
                }
                else
                {
                    data.IsLoadingProfiles.Value = false;
                }
                return;
            }

            // A successful response removes any earlier error message.
            ClearError();

            // NOx totals in the profile's own list are divided by 1000 in place, so 2500 becomes
            // 2.5. GetEmissionGraphs later reads the divided values.
            foreach (ProductionProfile profile in models)
            {
                if (profile.HasEmissionsData())
                {
                    for (int i = 0; i < profile.EmissionValues.NoxDischargeTotal.Count; i++)
                    {
                        double value = profile.EmissionValues.NoxDischargeTotal[i];
                        profile.EmissionValues.NoxDischargeTotal[i] = value / 1000d;
                    }
                }
            }

            // A null model array is treated as an empty profile list.
            ProfileState[] states = models?.Select(p => new ProfileState(p)).ToArray();

            if (states == null) states = Array.Empty<ProfileState>();
            
            ProfileSetState[] profileSets = data.Profiles.Keys.ToArray();

            foreach (ProfileState state in states)
            {
                // A profile belongs to the set whose ContentId equals its ProfileSet value.
                // Profiles with no matching set are logged and left out.
                ProfileSetState parentSet = profileSets?.FirstOrDefault(s => s.Set.ContentId == state.Profile.ProfileSet);
                if (parentSet == null)
                {
                    Debug.LogError("Can't find set parent for profile: " + state.Profile.Name);
                    continue;
                }

                data.AddProfile(parentSet, state);
                // Turning a profile on or off, or changing its risking, queues a rebuild of all
                // plot data.
                state.IsActive.OnValueChanged += DirtyPlotData;
                state.RiskingPercentage.OnValueChanged += DirtyPlotData;
            }

            // All of this asset's sets are marked loaded, including sets that received no
            // profiles.
            if (profileSets != null)
            {
                foreach (ProfileSetState state in profileSets)
                {
                    state.IsLoading.Value = false;
                }
            }

            // Stacking options depend on how many valid profiles exist, so they are refreshed
            // before loading is marked finished.
            RefreshStackingOptions();
            RedrawHierarchy();

            data.IsLoadingProfiles.Value = false;
        }

        /// <summary>
        /// Schedules RefreshPlot for the next frame under a fixed id rather than rebuilding at
        /// once.
        /// </summary>
        private void DirtyPlotData()
        {
            InputHandler.Instance.CallNextFrameId("PortfolioViewModal_RefreshPlot", RefreshPlot);
        }

        /// <summary>
        /// Rebuilds element models, then company models, then queues a redraw. Company models are
        /// built second because both builders clear their own model arrays first.
        /// </summary>
        private void RefreshPlot()
        {
            RefreshPlotData();
            RefreshCompanyPlotData();
            DirtyPlot();
        }
        
        /// <summary>
        /// Turns each licensee set returned for the asset into a LicenseesState, stores them on the
        /// asset, and refreshes the ownership flag and the licensee panel. It uses the same
        /// stale-callback checks and retry limit as the profile callbacks.
        /// </summary>
        private void OnLicenseesLoaded(MapObject asset, AssetLicensees[] licensees, bool success)
        {
            if (!_assetData.TryGetValue(asset, out AssetData data)) return;
            if (!data.IsLoadingShares) return;

            if (!success)
            {
                Debug.LogError($"Failed loading licensees: {asset}. Retries: {data.SharesLoadRetries}");

                if (data.SharesLoadRetries < MaxLoadRetries)
                {
                    data.SharesLoadRetries++;
                    LoadLicensees(asset);
                }
                else
                {
                    data.IsLoadingShares.Value = false;
                }
                return;
            }

            // One state per returned licensee set. Only the first set (index 0) is created
            // visible.
            LicenseesState[] shares = new LicenseesState[licensees.Length];

            for (int i = 0; i < licensees.Length; i++)
            {
                AssetLicensees l = licensees[i];
                bool setVisible = i == 0;
                LicenseesState share = new LicenseesState(asset.NameRef, l, setVisible);
                shares[i] = share;
            }

            // Shares are assigned before RefreshHasLicenseeData so that the ownership flag and its
            // handlers see the new data.
            data.AssignShares(shares);
            RefreshHasLicenseeData();
            RefreshLicensees();
            data.IsLoadingShares.Value = false;
        }

        /// <summary>
        /// True when none of the given assets is loading, and true for an empty sequence. An asset
        /// missing from _assetData makes the indexer throw KeyNotFoundException.
        /// </summary>
        bool AllHasData(IEnumerable<MapObject> assets)
        {
            foreach (MapObject asset in assets)
            {
                if (_assetData[asset].IsLoading) return false;
            }

            return true;
        }

        /// <summary>
        /// Queued from SetIsLoading(false) so the plot is redrawn on the next frame with all loaded
        /// assets.
        /// </summary>
        private void DirtyLoadSelectedAssets()
        {
            InputHandler.Instance.CallNextFrameId("ProductionProfileModal_DirtyLoadSelectedAssets", DrawAssetSelection);
        }

        /// <summary>
        /// Both branches pass every loaded asset, since with a single asset the first key is the
        /// whole set.
        /// </summary>
        private void DrawAssetSelection()
        {
            DrawAssets(SingleAssetView ? new [] { _assetData.Keys.First() } : _assetData.Keys.ToArray());
        }
        
        /// <summary>
        /// Refreshes the header, stacking options and default stacking for the given objects,
        /// optionally clears the plot, and draws once every one of them has finished loading. Until
        /// then the loading completion path redraws later.
        /// </summary>
        private void DrawAssets(MapObject[] mapObjects, bool resetPlot = false)
        {
            // When TrySetHeader declines the joined names, the header becomes counts per data
            // type, for example "3 <production name>, 2 <well name>", using the type's own
            // count-aware name.
            if (!TrySetHeader(string.Join(", ", mapObjects.Select(f => f.Name))))
            {
                bool hasProduction = mapObjects.HasAny(f => f.DataType == DataType.Production);
                bool hasWell = mapObjects.HasAny(f => f.DataType == DataType.Well);
                bool hasSeismicSurvey = mapObjects.HasAny(f => f.DataType == DataType.SeismicSurvey);

                string header = string.Empty;
                if (hasProduction)
                {
                    int count = mapObjects.Count(f => f.DataType == DataType.Production);
                    header +=
                        $"{count} {DataType.Production.Name(false, count)}";
                }

                if (hasWell)
                {
                    if (hasProduction) header += ", ";
                    int count = mapObjects.Count(f => f.DataType == DataType.Well);
                    header += $"{count} {DataType.Well.Name(false, count)}";
                }

                if (hasSeismicSurvey)
                {
                    if (hasProduction || hasWell) header += ", ";
                    int count = mapObjects.Count(f => f.DataType == DataType.SeismicSurvey);
                    header += $"{count} {DataType.SeismicSurvey.Name(false, count)}";
                }

                SetHeader(header);
            }

            SaveLegendSelection();
            RefreshStackingOptions();
            
            // The default stacking is by type for one asset and by field otherwise. For example,
            // with buttons [company, field, type] and several assets the group value becomes 1;
            // when the default button is not offered, the first button (index 0) is used.
            UnityEngine.UI.Button defaultStackType = SingleAssetView ? _stackByTypeButton : _stackByFieldButton;

            int assetIndex = _currentStackingButtons.Contains(defaultStackType) ? _currentStackingButtons.IndexOf(defaultStackType) : 0;
            _stackOptionsGroup.Value = assetIndex;

            DirtyStacking();
            
            // Done after the stacking refresh is queued so the renderer starts empty for new
            // assets.
            if (resetPlot) ClearPlotData();

            // The licensee panel is filled here only when data is already present. Otherwise the
            // load callbacks and SetIsLoading take over.
            if (!AllHasData(mapObjects)) return;
            RefreshLicensees();
            DirtyPlot();
        }

        /// <summary>
        /// Gathers the share states of every asset that has profile data and shares, hands them to
        /// the licensee panel, rebuilds company models and shows the ownership visuals only when
        /// some share reports data.
        /// </summary>
        void RefreshLicensees()
        {
            LicenseesState[] shares = null;

            try
            {
                // Assets without profile data contribute no licensees, so the panel lists only
                // companies that can affect the plot.
                shares = _assetData.Values
                    .Where(d => d.HasProfileData && d.Shares.HasContent())
                    .SelectMany(l => l.Shares).ToArray();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                // The exception is logged and then rethrown, so the panel is not filled with
                // partial data.
                throw;
            }

            _licenceesUi.InitShares(shares);
            RefreshCompanyPlotData();
            SetHasLicenseeDataVisuals(shares.HasAny(d => d.HasData.Value));
        } 

        
        /// <summary>
        /// Exports all loaded asset data. On success the callback's string is the saved file path
        /// and the popup's action opens its folder through the OS shell; on failure the same string
        /// is shown as the error message.
        /// </summary>
        private void ExportExcel()
        {
            DataManagerFactory.GetPortfolioManager().ExportScenarioToExcel(_assetData, _jallatorProperties, (success, pathOrMessage) =>
            {
                if (success)
                {
                    string directoryPath = Path.GetDirectoryName(pathOrMessage);

                    AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupNotification.SetMessage("File saved successfully", MainCanvasUtility.ActionType.OpenFolder, () =>
                    {
                        System.Diagnostics.Process process = new System.Diagnostics.Process();
                        process.StartInfo.FileName = directoryPath;
                        process.StartInfo.UseShellExecute = true; // Use the OS shell to open the folder
                        process.StartInfo.Verb = "open";
                        process.Start();
                    });
                }
                else
                {
                    AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupNotification.SetMessage("Save file failed: " + pathOrMessage);
                }
            });
        }

        /// <summary>
        /// Saves the current view under the given name with the overlay in its busy state; the
        /// popup reports success or failure with the scenario name.
        /// </summary>
        private void SaveCurrentScenario(string scenarioName, string scenarioDescription)
        {
            _overlay.SetSaveScenarioIsLoading(true);
            
            // GetCurrentViewSettings is read when the save starts, so later changes do not enter
            // this save.
            DataManagerFactory.GetPortfolioManager().SaveScenario(scenarioName, scenarioDescription, GetCurrentViewSettings(), success =>
            {
                _overlay.SetSaveScenarioIsLoading(false);
                AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupNotification.SetMessage(
                    success ? "Successfully saved scenario:\n" + scenarioName : "Failed saving scenario:\n" + scenarioName,
                    success ? MainCanvasUtility.ActionType.None : MainCanvasUtility.ActionType.Error);
            });
        }

        /// <summary>
        /// Null input gives null. Otherwise it returns a lazy sequence that skips null entries, so
        /// callers add ToArray before using it more than once.
        /// </summary>
        public IEnumerable<GraphValues> GetNonNullValues(GraphValues[] graphs)
        {
            if (graphs == null) return null;
            return graphs.Where(hc => hc != null);
        }

        /// <summary>
        /// Runs each time loading ends. It applies a pending scenario, decides which tabs have
        /// data, creates selection slots, enables matching tab buttons, builds plot data and
        /// selects the initial tab and unit. With no profile data at all it shows "No plottable
        /// data available" and stops.
        /// </summary>
        private void InitializePlotData()
        {
            if (HasPendingScenario)
            {
                // The scenario is applied before the profile models are gathered, so its hierarchy
                // choices are already in place when data is built.
                _licenceesUi.ApplySettings(_pendingScenario.Settings.Ownership);
                PortfolioViewHierarchy.ApplySettingsResult hierarchyResult = _hierarchy.ApplySettings(_pendingScenario.Settings.Hierarchy);

                // Example message for 1 missing profile: "1 profile is not included in this
                // scenario. It's either deleted, …"; for 3: "3 profiles are not … They're …".
                if (hierarchyResult.MissingProfilesCount > 0)
                {
                    string profileWord = hierarchyResult.MissingProfilesCount == 1 ? "profile is not" : "profiles are not";
                    string pronoun = hierarchyResult.MissingProfilesCount == 1 ? "It's" : "They're";
                    string message = $"{hierarchyResult.MissingProfilesCount} {profileWord} included in this scenario.\n" + pronoun +
                                     " either deleted, moved, or you don't have access";

                    AppManagers.UiManager.Instance.Canvases.MainCanvas.PopupNotification.SetMessage(message);
                }
                
                Debug.Log("hierarchy applying result: " + hierarchyResult);
                ClearPendingScenario();
            }

            // Takes every profile of assets with profile data, active or not, so a tab exists as
            // long as any profile could fill it.
            ProductionProfile[] models = _assetData.Values.Where(d => d.HasProfileData).SelectMany(d => d.Profiles.Values).SelectMany(l => l).Select(p => p.Profile).ToArray();

            _hasPlottableData = models.HasContent();
            if (!_hasPlottableData)
            {
                Debug.LogError("InitializePlotData: No plottable data available");
                SetError("No plottable data available");
                RefreshShowTabs();
                return;
            }
            
            _tabCache.Clear();

            // Each flag is true when at least one profile has that kind of data. These flags also
            // decide which tabs RefreshPlotData and RefreshCompanyPlotData fill.
            _hasProdData = models.HasAny(m => m.HasProductionData());
            _hasCfData = models.HasAny(m => m.HasCashFlowData());
            _hasEmissionsData = models.HasAny(m => m.HasEmissionsData());

            string GetInitialTab()
            {
                // _plotTabs is rebuilt just below, before this local function is called. The
                // index refers to the tab controller, in TabType order. If _currentPlotTab is
                // missing, the index is -1.
                int savedTabIndex = GetTabIndex(_currentPlotTab);
                if (savedTabIndex >= 0 && _plotTypeTabController.Tabs[savedTabIndex].Button.interactable) return _currentPlotTab;

                // Falls back to the first interactable tab in TabType order, and to Production
                // when none is interactable.
                for (int i = 0; i < _plotTypeTabController.Tabs.Length; i++)
                {
                    if (_plotTypeTabController.Tabs[i].Button.interactable) return GetTabName(i);
                }
                
                Debug.LogError("All tabs are empty");
                return ProductionName;
            }

            // The order here must match TabType (Production, CashFlow, Emissions). Tab controller
            // indices are mapped through TabType to names, and interactability is set by TabType
            // index.
            if (_hasProdData) _tabCache.Add(ProductionName);
            if (_hasCfData) _tabCache.Add(CashFlowName);
            if (_hasEmissionsData) _tabCache.Add(EmissionsName);
            _plotTabs = _tabCache.ToArray();
            // The current tab is reset to the first available one before GetInitialTab runs, so
            // GetInitialTab checks this tab rather than the one shown before loading.
            _currentPlotTab = _plotTabs.GetFirst();
            _tabCache.Clear();

            // Each asset prepares its per-tab model slots for exactly these tab names.
            foreach (AssetData asset in _assetData.Values)
            {
                asset.InitAvailableTabs(_plotTabs);
            }
            
            // Four slots per tab, one for each SelectionType value 0 to 3; three tabs give 12
            // slots. Slots are appended on every call, Clear only nulls their selections, and
            // GetPlotSelectionObject uses the first slot that matches.
            int transparencyCount = 4;
            foreach (string tab in _plotTabs)
            {
                for (int i = 0; i < transparencyCount; i++)
                {
                    ListSelectionInput.SelectionType selectionType = (ListSelectionInput.SelectionType) i;
                    _savedPlotSelection.Add(new PlotSelection(tab, selectionType));
                }
            }
            
            // Indexed by TabType, so a tab without data stays visible but cannot be clicked.
            _plotTypeTabController.Tabs[(int) TabType.Production].Button.interactable = _hasProdData;
            _plotTypeTabController.Tabs[(int) TabType.CashFlow].Button.interactable = _hasCfData;
            _plotTypeTabController.Tabs[(int) TabType.Emissions].Button.interactable = _hasEmissionsData;
            
            // Built before the tab and unit are set; SetUnit below rebuilds it again with kboepd.
            RefreshPlotData();

            string initialTab = GetInitialTab();
            _plotTypeTabController.SetTab(GetTabIndex(initialTab));
            // Radio index 0 matches kboepd, which SetUnit applies next.
            _unitRadioButtonGroup.Value = 0;
            SetUnit(HcUnit.kboepd);
            SetTabType(initialTab, true);
            RefreshIsInteractable();
        }

        /// <summary>
        /// Rebuilds every asset's element plot models. For each available tab there is one
        /// AxisGraphModel per active, valid profile, with one series per value type, scaled by
        /// risking and by the unit conversion. Nothing is rebuilt while loading.
        /// </summary>
        private void RefreshPlotData()
        {
            if (_isLoading) return;

            // Only element models are cleared; company models are left as they are.
            ClearPlotModels(plainModels: true, companyModels: false);

            foreach (MapObject asset in _assetData.Keys)
            {
                AssetData assetData = _assetData[asset];
                ProfileState[] profiles = GetActiveProfileStates(assetData);
                
                if(_hasProdData) AddTab(ProductionName);
                if(_hasCfData) AddTab(CashFlowName);
                if(_hasEmissionsData) AddTab(EmissionsName);

                void AddTab(string tab)
                {
                    // The nested iterators run here, when ToArray materializes them, so profiles,
                    // values and conversion rates are read at this point.
                    assetData.ElementPlotModels[tab] = GetModels().ToArray();

                    IEnumerable<AxisGraphModel> GetModels()
                    {
                        foreach (ProfileState p in profiles)
                        {
                            // GetActiveProfileStates already returns only active profiles; this
                            // check skips any that were switched off in between.
                            if (!p.IsActive) continue;

                            GraphValues[] values = GetNonNullValues(GetGraphsByTabType(tab, p.Profile))?.ToArray();
                            // Risking is stored as a percentage: 80 gives 0.8.
                            float riskingFraction = p.RiskingPercentage.Value / 100;
                            if (!values.HasContent()) continue;

                            // TrimEmpty changes these GraphValues in place, cutting all series of
                            // the profile to the same year window.
                            values = TrimEmpty(asset, values);
                            // The model name is the profile's content name and its own name joined
                            // by ": ". Tooltip code later splits row labels at ':' to find the
                            // asset.
                            AxisGraphModel model = new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year,
                                GetGraphs().ToArray())
                            {
                                Settings =
                                {
                                    AxisY = new AxisGraphModel.GraphSettings.Axis(GetGraphLabel(tab), Vector2.zero, GetUnit(tab))
                                },
                                Name = p.Profile.ReferenceContentName + ": " + p.Profile.Name
                            };
                            yield return model;

                            IEnumerable<AxisGraphModel.SeriesModel> GetGraphs()
                            {
                                foreach (GraphValues g in values)
                                {
                                    AxisGraphModel.Point[] points = new AxisGraphModel.Point[g.Values.Length];
                                    for (int i = 0; i < points.Length; i++)
                                    {
                                        // Example: Oil value 1.5, risking 80 % and kboepd give 1.5
                                        // × 0.8 × 17.220535 = 20.664642.
                                        float value = g.Values[i] * riskingFraction * GetUnitConversionRate(g.Type);
                                        // Points whose value fails IsValidValue are kept but
                                        // flagged invalid, so the year axis stays continuous.
                                        points[i] = new AxisGraphModel.Point(new Vector2(g.YearValues[i], value))
                                        {
                                            IsValid = value.IsValidValue()
                                        };
                                    }

                                    // The series name is the value type ("Oil", "Capex", …), which
                                    // is also what the legend and unit table match on.
                                    Color color = GetColor(tab, g.Type);
                                    yield return new AxisGraphModel.SeriesModel(g.Type, color, points)
                                    {
                                        PlotType = GetPlotRenderType(g.Type),
                                        OverridePlotDirection = GetPlotDirection(g.Type)
                                    };
                                }
                            }
                        }
                    }
                }
            }

            DirtyPlot();
        }

        /// <summary>
        /// Finds the first and last year in which any series has a valid non-zero value and cuts
        /// every series to that window. Example: years 2020 to 2025 with only 2022 to 2024 non-zero
        /// give a window of length 3; a series starting in 2020 gets offset 2, TakeLast keeps 2022
        /// to 2025 and Take(3) keeps 2022 to 2024. If no year has a value, nothing is cut.
        /// </summary>
        GraphValues[] TrimEmpty(MapObject asset, GraphValues[] graphs)
        {
            // Zero counts as empty as well, so leading and trailing zero years are removed.
            bool Validate(float v) => v.IsValidValue() && v != 0;

            // The search range spans the earliest From to the latest To over all series.
            int minRange = graphs.SelectMany(g => new[] {g.YearRange.From, g.YearRange.To}).Min();
            int maxRange = graphs.SelectMany(g => new[] {g.YearRange.From, g.YearRange.To}).Max();
            
            int trimmedFrom = minRange;
            int trimmedTo = maxRange;
            for (int year = minRange; year <= maxRange; year++)
            {
                bool hasValue = false;
                foreach (GraphValues v in graphs)
                {
                    if (v.YearRange.Includes(year))
                    {
                        int index = -1;
                        float? value = null;

                        // A lookup that fails for one series is logged with the year and index,
                        // and the scan continues with the next series.
                        try
                        {
                            index = v.YearValues.IndexOf(year);
                            value = v.Values[index];
                            if (Validate(value.Value)) hasValue = true;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError($"{asset}: " + $"year: {year}, index: {index}, value: {value}\n" + e);
                        }
                    }
                }

                if (hasValue)
                {
                    trimmedFrom = year;
                    break;
                }
            }

            // Same scan from the end; the first year found from the back becomes the new last
            // year.
            for (int year = maxRange; year >= minRange; year--)
            {
                bool hasValue = false;
                foreach (GraphValues v in graphs)
                {
                    if (v.YearRange.Includes(year) && Validate(v.Values[v.YearValues.IndexOf(year)]))
                    {
                        hasValue = true;
                    }
                }

                if (hasValue)
                {
                    trimmedTo = year;
                    break;
                }
            }

            // Series are rewritten only when at least one end moved.
            if (trimmedFrom > minRange || trimmedTo < maxRange)
            {
                int trimmedLength = trimmedTo - trimmedFrom + 1;

                foreach (GraphValues v in graphs)
                {
                    int count = v.YearValues.Length;
                    int first = v.YearValues.GetFirst();
                    // A series that starts after the window start needs no offset and is only cut
                    // at its end by Take.
                    int offset = first > trimmedFrom ? 0 : trimmedFrom - first;
                    
                    v.SetValues(
                        ListExtensions.TakeLast(v.YearValues, count - offset).Take(trimmedLength).ToArray(),
                        ListExtensions.TakeLast(v.Values, count - offset).Take(trimmedLength).ToArray()
                    );
                }
            }

            return graphs;
        }

        /// <summary>
        /// Dispatches on the tab name. An unknown name throws, so only the three tab constants may
        /// reach it.
        /// </summary>
        GraphValues[] GetGraphsByTabType(string tabType, ProductionProfile model)
        {
            switch (tabType)
            {
                case ProductionName: return GetProductionGraphs(model);
                case CashFlowName: return GetCashflowGraphs(model);
                case EmissionsName: return GetEmissionGraphs(model);
                default: throw new ArgumentOutOfRangeException(nameof(tabType), tabType, null);
            }
        }

        /// <summary>
        /// Returns null when the profile has no production data. The order oil, NGL, condensate,
        /// gas, summary sets the series order, and the type names must match the unit table,
        /// GetColor and _summaryItem's "Summary".
        /// </summary>
        GraphValues[] GetProductionGraphs(ProductionProfile profile)
        {
            if (!profile.HasProductionData()) return null;

            GraphValues oil = new GraphValues("Oil");
            oil.SetValues(profile.ProductionValues.TimeValues.ToArray(),
                profile.ProductionValues.OilValuesBase.Select(x => (float) x).ToArray());

            GraphValues gas = new GraphValues("Gas");
            gas.SetValues(profile.ProductionValues.TimeValues.ToArray(),
                profile.ProductionValues.GasValuesBase.Select(x => (float) x).ToArray());

            GraphValues cond = new GraphValues("Cond");
            cond.SetValues(profile.ProductionValues.TimeValues.ToArray(),
                profile.ProductionValues.CondensateValuesBase.Select(x => (float) x).ToArray());

            GraphValues ngl = new GraphValues("NGL");
            ngl.SetValues(profile.ProductionValues.TimeValues.ToArray(),
                profile.ProductionValues.NglValuesBase.Select(x => (float) x).ToArray());

            GraphValues oe = new GraphValues("Summary");
            oe.SetValues(profile.ProductionValues.TimeValues.ToArray(),
                profile.ProductionValues.SummaryValuesBase.Select(x => (float) x).ToArray());

            return new[]
            {
                oil,
                ngl,
                cond,
                gas,
                oe,
            };
        }

        /// <summary>
        /// Returns null without cash-flow data. The type names are matched as literal strings in
        /// GetColor, GetPlotDirection and GetPlotRenderType.
        /// </summary>
        GraphValues[] GetCashflowGraphs(ProductionProfile profile)
        {
            if (!profile.HasCashFlowData()) return null;
            
            GraphValues opex = new GraphValues("Opex");
            opex.SetValues(profile.CashFlowValues.TimeValues.ToArray(),
                profile.CashFlowValues.OpexValuesBase.Select(x => (float) x).ToArray());

            GraphValues capex = new GraphValues("Capex");
            capex.SetValues(profile.CashFlowValues.TimeValues.ToArray(),
                profile.CashFlowValues.CapexValuesBase.Select(x => (float) x).ToArray());

            GraphValues taxPayable = new GraphValues("Tax payable");
            taxPayable.SetValues(profile.CashFlowValues.TimeValues.ToArray(),
                profile.CashFlowValues.TaxPayableValuesBase.Select(x => (float) x).ToArray());

            GraphValues postTax = new GraphValues("Post tax cash flow");
            postTax.SetValues(profile.CashFlowValues.TimeValues.ToArray(),
                profile.CashFlowValues.PostTaxCashFlowValuesBase.Select(x => (float) x).ToArray());

            GraphValues revenue = new GraphValues("Revenue");
            revenue.SetValues(profile.CashFlowValues.TimeValues.ToArray(),
                profile.CashFlowValues.RevenueValuesBase.Select(x => (float) x).ToArray());

            return new[]
            {
                opex,
                capex,
                taxPayable,
                revenue,
                postTax
            };
        }

        /// <summary>
        /// Returns null without emissions data. The series names contain TextMeshPro subscript tags
        /// and must match the GetColor cases character for character.
        /// </summary>
        GraphValues[] GetEmissionGraphs(ProductionProfile profile)
        {
            if (!profile.HasEmissionsData()) return null;
            GraphValues co2 = new GraphValues("CO<sub><size=16>2</size></sub> Discharge (total)");
            co2.SetValues(profile.EmissionValues.TimeValues.ToArray(),
                profile.EmissionValues.Co2DischargeTotal.Select(x => (float) x).ToArray());

            GraphValues nox = new GraphValues("NO<sub><size=16>x</size></sub> Discharge (total)");
            nox.SetValues(profile.EmissionValues.TimeValues.ToArray(),
                profile.EmissionValues.NoxDischargeTotal.Select(x => (float) x).ToArray());

            return new[]
            {
                co2,
                nox
            };
        }

        /// <summary>
        /// Builds per-company plot models. For each active profile and each licensee of the current
        /// ownership source, it makes one yearly series summing the selected legend types, scaled
        /// by risking, share and unit. It leaves company models empty until ownership data,
        /// companies, finished loading, active profiles and a legend selection are all present.
        /// </summary>
        void RefreshCompanyPlotData()
        {
            if (!_hasOwnershipData) return;
            if (!_licenceesUi.AvailableCompanies.HasContent()) return;
            if (_assetData.Values.HasAny(d => d.IsLoading)) return;

            // Cleared before the checks below, so a missing legend selection leaves company models
            // empty rather than stale.
            ClearPlotModels(plainModels: false, companyModels: true);

            if (!GetAllActiveProfilesStates().HasContent())
            {
                RefreshShowTabs();
                return;
            }
            
            if (!_mainPlotRenderer.PlotLegendSelection.HasSelection) return;
            
            foreach (MapObject asset in _assetData.Keys)
            {
                AssetData assetData = _assetData[asset];
                ProfileState[] profilesRaw = GetActiveProfileStates(assetData);
                // Only the share set from the currently chosen ownership source is used.
                LicenseeShareState[] shares = _assetData[asset].Shares
                    ?.FirstOrDefault(s => s.Source == _licenceesUi.Source)?.Licensees;
                
                if(_hasProdData) AddTab(ProductionName);
                if(_hasCfData) AddTab(CashFlowName);
                if(_hasEmissionsData) AddTab(EmissionsName);
                
                void AddTab(string tab)
                {
                    // Null when the asset has no shares for this source.
                    assetData.CompanyPlotModels[tab] = shares != null && profilesRaw != null ? GetModels().ToArray() : null;

                    IEnumerable<AxisGraphModel> GetModels()
                    {
                        // Labels selected in the legend. Only series types among them enter a
                        // company's sum.
                        string[] tabs = _mainPlotRenderer.PlotLegendSelection.SelectionSorted.Select(p => p.Label).ToArray();
                        
                        foreach (ProfileState p in profilesRaw)
                        {
                            GraphValues[] values = GetGraphsByTabType(tab, p.Profile);
                            float riskingFraction = p.RiskingPercentage.Value / 100;
                            if (!values.HasContent()) continue;

                            // The return value is not needed because TrimEmpty modifies the series
                            // in place.
                            TrimEmpty(asset, values);

                            // The year span of all of this profile's series after trimming.
                            int[] yearValues = values.SelectMany(g => g.YearValues).ToArray();
                            int min = yearValues.Min();
                            int max = yearValues.Max();
                            
                            // One series per licensee, later reversed before the model is built.
                            AxisGraphModel.SeriesModel[] profileSeries = new AxisGraphModel.SeriesModel[shares.Length];

                            for (int i = 0; i < shares.Length; i++)
                            {
                                LicenseeShareState share = shares[i];

                                // Example: Gas 4 in a year, risking 100 %, share 25 % and
                                // millSm3oe give 4 × 1 × 0.25 × 1 = 1, added to the other selected
                                // types for that year.
                                float shareFraction = share.CompanyShare / 100;
                                _pointsCache.Clear();
                                // Pre-fills every year with 0 so years without selected values
                                // still plot as zero.
                                for (int year = min; year <= max; year++)
                                {
                                    _pointsCache.Add(new Vector2(year, 0));
                                }
                                
                                string shareTab = tab;
                                foreach (GraphValues g in values)
                                {
                                    string t = g.Type;
                                    if(!tabs.Contains(t)) continue;

                                    // The render settings follow the last selected type found.
                                    // When no type matches, the tab name is used, which gives the
                                    // Standard direction and a Bar plot.
                                    shareTab = t;
                                    
                                    float unitConversionRate = GetUnitConversionRate(t);
                                    
                                    for (int i2 = 0; i2 < g.YearValues.Length; i2++)
                                    {
                                        int year = g.YearValues[i2];
                                        int index = GetPointIndex(year);
                                        Vector2 p2 = _pointsCache[index];
                                        float value = g.Values[i2] * riskingFraction * shareFraction * unitConversionRate;
                                        float total = p2.y + value;

                                        _pointsCache[index] = new Vector2(p2.x, total);
                                    }
                                }
                                
                                AxisGraphModel.SeriesModel profileSeriesModel = new AxisGraphModel.SeriesModel(share.CompanyName, share.CompanyColor, _pointsCache.ToArray())
                                {
                                    PlotType = GetPlotRenderType(shareTab),
                                    OverridePlotDirection = GetPlotDirection(shareTab)
                                };
                                profileSeries[i] = profileSeriesModel;
                            }

                            // Company series are added in reverse licensee order.
                            AxisGraphModel model = new AxisGraphModel(SerializableAxisGraphModel.AxisType.Year, profileSeries.Reverse().ToArray())
                            {
                                Settings =
                                {
                                    AxisY = new AxisGraphModel.GraphSettings.Axis(GetGraphLabel(tab), Vector2.zero, GetUnit(tab))
                                }
                            };
                            yield return model;
                        }
                    }
                }
            }

            if (ActiveStackingType == DataStackingType.Company) // Check again. Load-order sometimes overwrote selection
            {
                RefreshStacking();
                DirtyPlot();
            }
        }

        /// <summary>
        /// Linear search for the cached point whose x equals the year within 0.001. Returns -1 when
        /// no point matches.
        /// </summary>
        private int GetPointIndex(int year)
        {
            for (int i = 0; i < _pointsCache.Count; i++)
            {
                if (Math.Abs(_pointsCache[i].x - year) < 0.001f) return i;
            }

            return -1;
        }

        /// <summary>
        /// Nulls the chosen model kinds for every tab of every asset. Before tabs exist it does
        /// nothing.
        /// </summary>
        void ClearPlotModels(bool plainModels, bool companyModels)
        {
            if (!_plotTabs.HasContent()) return;

            foreach (string t in _plotTabs)
            {
                foreach (AssetData assetData in _assetData.Values)
                {
                    if (plainModels)
                    {
                        assetData.ElementPlotModels[t] = null;
                    }

                    if (companyModels)
                    {
                        assetData.CompanyPlotModels[t] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds as if the selected licensees had changed, using the current selection.
        /// </summary>
        private void RefreshOwnershipSource()
        {
            LicenseeSelectionChanged(_licenceesUi.LicenseeSelectionInput.SelectionSorted);
        }

        /// <summary>
        /// Every caller shares one id and a 0.2 s timer, so bursts of DirtyPlot calls are meant to
        /// end in one RedrawPlot.
        /// </summary>
        private void DirtyPlot()
        {
            InputHandler.Instance.CallTimerId("ProductionProfilesModal_RedrawPlot", .2f, RedrawPlot);
        }

        /// <summary>
        /// Draws the current tab once tabs exist and no asset is loading. It merges element or
        /// company models according to the stacking type, restores the saved legend selection for
        /// the tab and mode, and finally clears any error.
        /// </summary>
        private void RedrawPlot()
        {
            if (!_plotTabs.HasContent()) return;
            if (!AllHasData(_assetData.Keys)) return;
            
            // The x range covers all active profiles: ranges 2010–2030 and 2015–2040 give
            // 2010–2040. Without any range the renderer gets null.
            IntRange[] visibleYearRanges = GetAllActiveProfilesStates().Select(p => p.YearRange).Where(r => r != null).ToArray();
            FloatRange? yearRange = !visibleYearRanges.HasContent() ? null : new FloatRange(visibleYearRanges.Min(r => r.From), visibleYearRanges.Max(r => r.To));

            // Fixed y range for an empty plot, taken from the min and max of all element points on
            // the current tab. It is null when licensees are selected or when there are no points.
            FloatRange? GetEmptyPlotScaleY()
            {
                if (_licenceesUi.LicenseeSelectionInput.HasSelection) return null;

                float[] range = _assetData.Values.Select(n => n.ElementPlotModels.GetValueOrDefault(_currentPlotTab))
                    .Where(g => g.HasContent())
                    .SelectMany(g => g)
                    .SelectMany(g => g.Graphs)
                    .SelectMany(g => g.Points.Select(p => p.Position.y)).ToArray();

                if (!range.HasContent()) return null;
        
                return new FloatRange(range.Min(), range.Max());
            }

            // Returns the models to draw for the selected companies. When ownership data exists
            // but no company is selected it returns null, and the plot is drawn empty.
            AxisGraphModel[] GetModels(string[] companies)
            {
                if (_hasOwnershipData && !companies.HasContent()) return null;
                
                AxisGraphModel[] companyPlotModelsRaw;
                switch (ActiveStackingType)
                {
                    case DataStackingType.Company:
                        // Company mode merges all assets' company series into one series per
                        // selected company.
                        companyPlotModelsRaw = _assetData.Values
                            .Select(bc => bc.CompanyPlotModels[_currentPlotTab])
                            .Where(bd => bd.HasContent())
                            .SelectMany(bl => bl).ToArray();
                        
                        AxisGraphModel.SeriesModel[] plots = new AxisGraphModel.SeriesModel[companies.Length];
                        
                        AxisGraphModel.SeriesModel[] profilePlots = companyPlotModelsRaw
                            .SelectMany(g => g.Graphs)
                            .Where(g => companies.Contains(g.Name)).ToArray();

                        // Each company's series from all profiles are summed year by year: 2020
                        // values of 1.0 and 0.5 from two profiles give the point (2020, 1.5).
                        for (int ci = 0; ci < companies.Length; ci++)
                        {
                            string company = companies[ci];
                            AxisGraphModel.SeriesModel[] companyPlots = profilePlots.Where(by => by.Name == company).ToArray();
                            // A company without series leaves a null entry in plots.
                            if (!companyPlots.HasContent()) continue;

                            float[] rawPoints = companyPlots.SelectMany(ca => ca.Points).Select(p => p.Position.x).ToArray();
                            int minYear = Mathf.FloorToInt(rawPoints.Min());
                            int maxYear = Mathf.FloorToInt(rawPoints.Max());
                            
                            _pointsCache.Clear();
                            
                            for (int year = minYear; year <= maxYear; year++)
                            {
                                // Points are matched to a year by rounding their x, so x values
                                // are expected on whole years.
                                float value = companyPlots
                                    .SelectMany(cg => cg.Points)
                                    .Where(p => Math.Abs(Mathf.RoundToInt(p.Position.x)) == year)
                                    .Select(p => p.Position.y).Sum();
                                _pointsCache.Add(new Vector2(year, value));
                            }
                            
                            AxisGraphModel.SeriesModel model = new AxisGraphModel.SeriesModel(company, companyPlots.First().Color, _pointsCache.ToArray());
                            
                            // On the cash-flow tab the merged series take their direction and
                            // render type from the first selected legend label; company stacking
                            // on this tab allows only a single selection (SetStackingType).
                            if (_currentPlotTab.Contains(CashFlowName))
                            {
                                string tab = _mainPlotRenderer.PlotLegendSelection.SelectionSorted.Select(p => p.Label).FirstOrDefault();
                                model.OverridePlotDirection = GetPlotDirection(tab);
                                model.PlotType = GetPlotRenderType(tab);
                            }
                            
                            plots[ci] = model;
                        }
                        
                        try
                        {
                            if (companyPlotModelsRaw.Length > 0)
                            {
                                // The first company model is copied with the merged series, so
                                // company mode always draws at most one model.
                                AxisGraphModel combined = companyPlotModelsRaw.FirstOrDefault(m => m != null)?.MakeCopyWithNewSeries(plots);
                                return combined == null ? null : new[]{combined};
                            }

                            return null;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                            return null;
                        }
                    
                    // Asset and Phase stacking draw every element model; Phase also reverses each
                    // asset's model order.
                    case DataStackingType.Asset:
                    case DataStackingType.Phase:
                        return GetElementModels(ActiveStackingType == DataStackingType.Phase).ToArray();
                    
                    default: throw new ArgumentOutOfRangeException();
                }

                // Yields a copy of each of an asset's models with series scaled by the selected
                // ownership share. Models whose scaled series come back empty are skipped.
                IEnumerable<AxisGraphModel> GetElementModels(bool reverseSeries)
                {
                    foreach (AssetData elementData in _assetData.Values)
                    {
                        AxisGraphModel[] elementModels = elementData.ElementPlotModels[_currentPlotTab];
                        if (!elementModels.HasContent()) continue;

                        if (reverseSeries) elementModels = elementModels.Reverse().ToArray();

                        foreach (AxisGraphModel elementModel in elementModels)
                        {
                            AxisGraphModel.SeriesModel[] series = GetGraphsByCompanies(companies, elementData.Asset, elementModel.Graphs)?.ToArray();
                            if (!series.HasContent()) continue;

                            yield return elementModel.MakeCopyWithNewSeries(series);
                        }
                    }
                }
            }

            // The highlighted grid line sits at the current year − 0.5, between last year and this
            // year. Group sums are added to tooltips only on the production tab.
            AxisPlotRenderer.DrawSettings drawSettings = new AxisPlotRenderer.DrawSettings
            {
                HighlightGridXValue = DateTime.Today.Year - 0.5f,
                MergeLinePlots = true,
                AddGroupSumsToTooltip = _currentPlotTab == ProductionName,
                MinScaleX = yearRange,
                ResetScaleY = false,
                EmptyPlotScaleY = GetEmptyPlotScaleY(),
                ResetLegendSelection = false,
                LegendSelection = _mainPlotRenderer.PlotLegendSelection.SelectionSorted,
            };

            // In company mode the legend lists value types instead of the drawn company series, so
            // the renderer must not build it from the models.
            drawSettings.OverrideLegend = ActiveStackingType == DataStackingType.Company;

            // Companies are passed in reverse selection order.
            AxisGraphModel[] models = GetModels(_licenceesUi.SelectedCompanies.Reverse().ToArray());
            // Drawing and reselecting below change the legend; pausing stops those changes from
            // being saved as user choices.
            _pauseSaveLegend = true;
            _mainPlotRenderer.DrawPlot(models, drawSettings);

            IEnumerable<ColorLabelPair> savedSelectionI = GetSavedLegendSelection(_currentPlotTab, _mainPlotRenderer.PlotLegendSelection.CurrentSelectionType);
            ColorLabelPair[] saveSelection = savedSelectionI == null ? null : savedSelectionI.ToArray();
            ColorLabelPair[] selection = GetFixedSelection(saveSelection);
            if (drawSettings.OverrideLegend)
            {
                ColorLabelPair[] newItems = GetTypes(_currentPlotTab).Select(t => new ColorLabelPair(t, GetColor(_currentPlotTab, t))).ToArray();
                // The legend layout is replaced only when its labels differ from the tab's types.
                // Without a saved selection the default selection is used.
                if (!_mainPlotRenderer.PlotLegendSelection.LayoutItems.Select(p => p.Label).EqualsCollection(newItems.Select(p => p.Label)))
                {
                    if (saveSelection == null)
                    {
                        selection = GetDefaultSelection();
                    }

                    _mainPlotRenderer.PlotLegendSelection.SetLayout(newItems);
                }

                _mainPlotRenderer.PlotLegendSelection.TrySetSelected(selection);
            }
            else
            {
                _mainPlotRenderer.PlotLegendSelection.TrySetSelected(selection);
            }

            _pauseSaveLegend = false;
            
            // Company stacking is clickable when any asset has shares, whether or not they hold
            // data.
            bool hasCompaniesToPlot = _assetData.Values.HasAny(d => d.Shares.HasContent());
            _stackByCompanyButton.interactable = hasCompaniesToPlot;
            
            ClearError();
        }

        /// <summary>
        /// Scales each series by the sum of the selected companies' shares for this asset. Example:
        /// selected shares of 30 % and 20 % give 0.5, so y = 10 becomes 5. Without ownership data,
        /// or with a total of 1 or more, the series come back unchanged; a total of 0 or less gives
        /// null, and the model is skipped.
        /// </summary>
        private IEnumerable<AxisGraphModel.SeriesModel> GetGraphsByCompanies(string[] companies, MapObject asset, AxisGraphModel.SeriesModel[] graphsRaw)
        {
            // The cache is cleared even on early returns and returned as a copy, so callers can
            // keep the result.
            _seriesModelsCache.Clear();
            
            if (!_hasOwnershipData) return graphsRaw;
            
            float totalShares = GetTotalShares();
            
            if (totalShares >= 1) return graphsRaw;
            if (totalShares <= 0) return null;
            
            foreach (AxisGraphModel.SeriesModel g in graphsRaw)
            {
                var g2 = g.MakeCopyWithNewPoints(g.Points.Select(p => new AxisGraphModel.Point(new Vector2(p.Position.x, p.Position.y * totalShares))
                {
                    IsValid = p.IsValid
                }).ToArray());
                
                _seriesModelsCache.Add(g2);
            }

            return _seriesModelsCache.ToArray();
            
            float GetTotalShares()
            {
                if (!companies.HasContent()) return 0;
                
                LicenseeShareState[] shares = _assetData[asset].Shares
                    ?.FirstOrDefault(s => s.Source == _licenceesUi.Source)?.Licensees;
                
                // An asset with no shares for this source is drawn in full (factor 1).
                if (!shares.HasContent()) return 1;

                float sharesSum = 0;
                foreach (string company in companies)
                {
                    LicenseeShareState licensee = shares.FirstOrDefault(s => s.CompanyName == company);
                    if (licensee != null) sharesSum += licensee.CompanyShare;
                }

                // Shares are percentages: 50 becomes 0.5.
                return sharesSum / 100;
            }
        }

        /// <summary>
        /// Switches the shown tab. It recomputes unit visibility and stacking, queues a redraw and
        /// fixes the legend selection for the new tab. forceSet applies all of this even when the
        /// tab has not changed.
        /// </summary>
        void SetTabType(string tab, bool forceSet)
        {
            if (!forceSet && _currentPlotTab == tab) return;
            
            // Unit conversion applies only while this is true (GetUnitConversionRate).
            _isProductionTab = tab.Contains(ProductionName);
            _currentPlotTab = tab;
            
            _phaseText.text = _isProductionTab ? "Phase" : "Element";

            RefreshUnitOptionsVisible();
            RefreshStacking();
            DirtyPlot();
            TryFixSelection();
        }

        /// <summary>
        /// All active, valid profiles across every asset, returned as a copy of the shared cache.
        /// </summary>
        public ProfileState[] GetAllActiveProfilesStates()
        {
            _profilesCache.Clear();
            
            foreach (AssetData asset in _assetData.Values)
            {
                foreach (ProfileState profileState in GetActiveProfileStates(asset))
                {
                    _profilesCache.Add(profileState);
                }
            }
            return _profilesCache.ToArray();
        }

        /// <summary>
        /// A profile counts only when it is active and has valid data. Inactive or invalid profiles
        /// are left out of plots and year ranges.
        /// </summary>
        public ProfileState[] GetActiveProfileStates(AssetData asset)
        {
            IEnumerable<ProfileState> YieldIncluding()
            {
                foreach (List<ProfileState> profiles in asset.Profiles.Values)
                {
                    foreach (ProfileState profileState in profiles)
                    {
                        if(profileState.IsActive && profileState.HasDataAndIsValid) yield return profileState;
                    }
                }
            }

            return YieldIncluding().ToArray();
        }

        /// <summary>
        /// Maps a stacking button to its type; any other button throws.
        /// </summary>
        DataStackingType GetStackingType(UnityEngine.UI.Button stackButton)
        {
            if (stackButton == _stackByCompanyButton) return DataStackingType.Company;
            if (stackButton == _stackByFieldButton) return DataStackingType.Asset;
            if (stackButton == _stackByTypeButton) return DataStackingType.Phase;
            
            throw new ArgumentOutOfRangeException();
        }
        /// <summary>
        /// Asset stacking when no buttons are offered yet; otherwise the type of the button at the
        /// group's current index.
        /// </summary>
        DataStackingType ActiveStackingType => !_currentStackingButtons.HasContent()
                ? DataStackingType.Asset
                : GetStackingType(_currentStackingButtons[_stackOptionsGroup.Value]);

        /// <summary>
        /// Applies the chosen stacking on the next frame.
        /// </summary>
        private void DirtyStacking() => InputHandler.Instance.CallNextFrameId("ProductionProfilesModal_RefreshStacking", RefreshStacking);

        void RefreshStacking() => SetStackingType(ActiveStackingType);
        
        /// <summary>
        /// Starts as Company (value 0), so the first SetStackingType call always queues a redraw.
        /// </summary>
        DataStackingType _renderedStackingType;
        
        /// <summary>
        /// Applies stacking to the renderer and sets the legend's selection mode, then restores the
        /// saved selection for that mode or chooses a default. Switching into or out of company
        /// stacking queues a redraw because the drawn models change kind.
        /// </summary>
        void SetStackingType(DataStackingType type)
        {
            if(_renderedStackingType == DataStackingType.Company || type == DataStackingType.Company) DirtyPlot();
            _renderedStackingType = type;
            
            _pauseSaveLegend = true;
            ListSelectionInput.SelectionType GetSelectionType()
            {
                switch (type)
                {
                    // Company stacking on the cash-flow tab allows one legend type, since the
                    // merged series take their direction from a single label.
                    case DataStackingType.Company: return _currentPlotTab.Contains(CashFlowName)
                        ? ListSelectionInput.SelectionType.Single
                        : ListSelectionInput.SelectionType.Multiple;
                    case DataStackingType.Asset: 
                    case DataStackingType.Phase: 
                        return ListSelectionInput.SelectionType.Multiple;
                    default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            }

            // Phase stacking stacks by series name; Company and Asset stack linearly.
            StackingType GetDataStackingType()
            {
                switch (type)
                {
                    case DataStackingType.Company: 
                    case DataStackingType.Asset: 
                        return StackingType.Linear;
                    
                    case DataStackingType.Phase: 
                        return StackingType.SeriesName;
                    
                    default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            }

            StackingType dataStackingType = GetDataStackingType();
            ListSelectionInput.SelectionType selectionType = GetSelectionType();
            
            _mainPlotRenderer.SetStackingType(dataStackingType);
            _mainPlotRenderer.PlotLegendSelection.SetSelectionType(selectionType);
            // Read after SetSelectionType so the slot for the new mode is used.
            IEnumerable<ColorLabelPair> selectionI = GetSavedLegendSelection(_currentPlotTab, _mainPlotRenderer.PlotLegendSelection.CurrentSelectionType);
            ColorLabelPair[] selection = selectionI == null ? null : selectionI.ToArray();
            if(selection.HasContent())
            {
                _mainPlotRenderer.PlotLegendSelection.TrySetSelected(selection);
            }
            else
            {
                switch (selectionType)
                {
                    case ListSelectionInput.SelectionType.None: break; // Always deselected
                    case ListSelectionInput.SelectionType.SingleAndNone: break; // Don't care. Can be unpredictable. Always assume deselected
                    // In Single mode with nothing saved, the first legend item is selected.
                    case ListSelectionInput.SelectionType.Single: _mainPlotRenderer.PlotLegendSelection.SetSelected(_mainPlotRenderer.PlotLegendSelection.LayoutItems.FirstOrDefault()); break;
                    case ListSelectionInput.SelectionType.Multiple: 
                        // In Multiple mode with nothing saved, all legend items are selected, with
                        // Summary removed by GetFixedSelection when other types are present.
                        ColorLabelPair[] newSelection = GetFixedSelection(_mainPlotRenderer.PlotLegendSelection.LayoutItems.ToArray());
                        _mainPlotRenderer.PlotLegendSelection.SetSelected(newSelection, false); 
                        break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }

            _pauseSaveLegend = false;
        }
        
        /// <summary>
        /// Radio 0 gives HcUnit 1 (kboepd) and radio 1 gives HcUnit 2 (millSm3oe).
        /// </summary>
        private void RefreshUnit() => SetUnit((HcUnit)(_unitRadioButtonGroup.Value + 1));

        /// <summary>
        /// Rebuilds both model kinds at once, because the conversion is baked into point values
        /// rather than applied at draw time.
        /// </summary>
        private void SetUnit(HcUnit unit)
        {
            Debug.Log($"SetUnit: {unit}");
            _hcUnit = unit;

            RefreshPlotData();
            RefreshCompanyPlotData();
            
            DirtyPlot();
        }

        /// <summary>
        /// Returns the multiplier for a series type. It is 1 outside the production tab, for None
        /// and for types missing from the table; otherwise it is the first table row for the active
        /// unit and type.
        /// </summary>
        private float GetUnitConversionRate(string type)
        {
            HcUnit unit = _hcUnit;

            if (!_isProductionTab) return 1;
            
            switch (unit)
            {
                case HcUnit.None: return 1;
                case HcUnit.kboepd:
                    foreach (UnitConversion u in _unitConversion)
                    {
                        if(u.Unit == unit && u.Type == type) return u.Formula;
                    }
                    
                    break;
                case HcUnit.millSm3oe:

                    foreach (UnitConversion u in _unitConversion)
                    {
                        if(u.Unit == unit && u.Type == type) return u.Formula;
                    }
                    
                    break;
                default: throw new ArgumentOutOfRangeException();
            }

            return 1;
        }

        /// <summary>
        /// Stores the current legend selection, normalized by GetFixedSelection, in the slot for
        /// the current tab and selection mode. Skipped while loading, before slots exist and while
        /// the code itself is changing the legend.
        /// </summary>
        private void SaveLegendSelection()
        {
            if(_isLoading) return;
            if (!_plotTabs.HasContent()) return;
            if (!_savedPlotSelection.HasContent()) return;
            if(_pauseSaveLegend) return;
            
            ColorLabelPair[] selection = _mainPlotRenderer.PlotLegendSelection.SelectionSorted?.ToArray();
            ListSelectionInput.SelectionType selectionType = _mainPlotRenderer.PlotLegendSelection.CurrentSelectionType;

            PlotSelection plotSelectionObject = GetPlotSelectionObject(_currentPlotTab, selectionType);
            plotSelectionObject.Selection = GetFixedSelection(selection);
        }

        /// <summary>
        /// Returns the saved selection for a tab and mode. With no slot it returns the default; an
        /// empty slot gets the default stored in it; and an empty result in Multiple mode falls
        /// back to all legend items, normalized.
        /// </summary>
        private IEnumerable<ColorLabelPair> GetSavedLegendSelection(string tab, ListSelectionInput.SelectionType selectionType)
        {
            PlotSelection plotSelectionObject = GetPlotSelectionObject(tab, selectionType);
            if (plotSelectionObject == null)
            {
                return GetDefaultSelection();
            }

            plotSelectionObject.Selection ??= GetDefaultSelection();
            
            ColorLabelPair[] selection = plotSelectionObject.Selection?.ToArray();
            
            if (_mainPlotRenderer.PlotLegendSelection.CurrentSelectionType == ListSelectionInput.SelectionType.Multiple
                && !selection.HasContent())
            {
                selection = GetFixedSelection(_mainPlotRenderer.PlotLegendSelection.LayoutItems.ToArray());
            }
            
            return selection;
        }

        /// <summary>
        /// First slot matching both tab and selection type, or null.
        /// </summary>
        PlotSelection GetPlotSelectionObject(string tab, ListSelectionInput.SelectionType selectionType)
        {
            foreach (PlotSelection s in _savedPlotSelection)
            {
                if (s.Tab == tab && s.SelectionType == selectionType) return s;
            }

            return null;
        }

        /// <summary>
        /// The selection argument is not used; both model kinds are rebuilt because company shares
        /// scale element series as well.
        /// </summary>
        void LicenseeSelectionChanged(IEnumerable<ColorLabelPair> selection)
        {
            RefreshPlotData();
            RefreshCompanyPlotData();
            DirtyPlot();
        }
        
        private void DirtyLegendChanged() => InputHandler.Instance.CallNextFrameId("ProductionProfilesModal_LegendChanged", LegendChanged);

        /// <summary>
        /// Saves and applies a changed legend selection. Company models sum only selected types, so
        /// they must be rebuilt; identical selections and changes during loading are ignored.
        /// </summary>
        private void LegendChanged()
        {
            if(_isLoading) return;
            
            ColorLabelPair[] selection = _mainPlotRenderer.PlotLegendSelection.Selection?.ToArray();
            if (_appliedLegend != null && selection.EqualsCollection(_appliedLegend)) return;
            _appliedLegend = selection;
            
            SaveLegendSelection();
            RefreshCompanyPlotData();
        }

        /// <summary>
        /// Keeps Summary exclusive on the production legend. Selecting Summary leaves only Summary,
        /// and selecting another type removes Summary. When the last item is deselected, Summary
        /// deselected selects all other types and another type deselected selects Summary, so the
        /// legend is never left empty.
        /// </summary>
        private void TypeSelectionChanged(ColorLabelPair type, bool isSelected)
        {
            // Legend events raised before the first draw are ignored.
            if (!_mainPlotRenderer.HasDrawnPlot) return;
            
            if(_stopRecursive) return;
            _stopRecursive = true;

            _pauseSaveLegend = true;
            if (_mainPlotRenderer.PlotLegendSelection.LayoutItems.Contains(_summaryItem))
            {
                bool isSummary = type.Equals(_summaryItem);
                if (isSelected)
                {
                    if (isSummary) _mainPlotRenderer.PlotLegendSelection.SetSelected(type);
                    else _mainPlotRenderer.PlotLegendSelection.RemoveSelected(_summaryItem);
                }
                else
                {
                    if (!_mainPlotRenderer.PlotLegendSelection.HasSelection)
                    {
                        if (isSummary) SetAllTypesSelected();
                        else _mainPlotRenderer.PlotLegendSelection.SetSelected(_summaryItem);
                    }
                }
            }

            // Only the filter is redrawn; the models stay as they are.
            _mainPlotRenderer.DirtyFilteredPlot();

            _stopRecursive = false;
            _pauseSaveLegend = false;
        }

        /// <summary>
        /// Normalizes the current legend selection for the current tab and stacking, for example
        /// dropping Summary when other types are selected too.
        /// </summary>
        private void TryFixSelection()
        {
            if (!_mainPlotRenderer.HasDrawnPlot) return;
            
            if(_stopRecursive) return;
            _stopRecursive = true;
            
            ColorLabelPair[] selection = _mainPlotRenderer.PlotLegendSelection.SelectionSorted?.ToArray();
            
            ColorLabelPair[] fixedSelection = GetFixedSelection(selection);
            _mainPlotRenderer.PlotLegendSelection.TrySetSelected(fixedSelection);
            
            _stopRecursive = false;
        }

        /// <summary>
        /// Default legend selection for the current tab and stacking. None modes select nothing,
        /// Single selects the first available item, and Multiple selects all, without Summary when
        /// the legend has it: oil, NGL, cond, gas, summary give the first four.
        /// </summary>
        private ColorLabelPair[] GetDefaultSelection()
        {
            ListSelectionInput.SelectionType selectionType = _mainPlotRenderer.PlotLegendSelection.CurrentSelectionType;
            ColorLabelPair[] available = GetAllAvailable(_currentPlotTab, ActiveStackingType);
            if (!available.HasContent()) return null;

            switch (selectionType)
            {
                case ListSelectionInput.SelectionType.None:
                case ListSelectionInput.SelectionType.SingleAndNone:
                    return Array.Empty<ColorLabelPair>();
                case ListSelectionInput.SelectionType.Single:
                    return new[] {available.First()};
                case ListSelectionInput.SelectionType.Multiple:
                    return _mainPlotRenderer.PlotLegendSelection.LayoutItems.Contains(_summaryItem)
                        ? available.Except(new[] {_summaryItem}).ToArray()
                        : available;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Makes a selection fit the current mode. Single keeps a one-item selection or takes the
        /// first available item; SingleAndNone rejects more than one item. Multiple with Summary
        /// available drops Summary when it is mixed with other types, so [Oil, Summary] becomes
        /// [Oil] while [Summary] stays. It returns null when nothing is available.
        /// </summary>
        private ColorLabelPair[] GetFixedSelection(ColorLabelPair[] selection)
        {
            ListSelectionInput.SelectionType selectionType = _mainPlotRenderer.PlotLegendSelection.CurrentSelectionType;
            ColorLabelPair[] available = GetAllAvailable(_currentPlotTab, ActiveStackingType);
            if (!available.HasContent()) return null;
            
            bool selectionHasContent = selection.HasContent();
            switch (selectionType)
            {
                case ListSelectionInput.SelectionType.None:
                    return Array.Empty<ColorLabelPair>();
                case ListSelectionInput.SelectionType.Single:
                    if (selectionHasContent && selection.Length == 1) return selection;
                    return new[] {available.First()};
                case ListSelectionInput.SelectionType.SingleAndNone:
                    if (selectionHasContent && selection.Length != 1) return null;
                    return selection;
                case ListSelectionInput.SelectionType.Multiple:
                    if (available.Contains(_summaryItem))
                    {
                        // A single-item selection, or one without Summary, is kept as it is.
                        if (selectionHasContent && (selection.Length < 2 || !selection.Contains(_summaryItem))) return selection;
                        return selection?.Except(new[] {_summaryItem}).ToArray();
                    }
                    else
                    {
                        return selection;
                    }
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Selects every legend item except Summary.
        /// </summary>
        private void SetAllTypesSelected()
        {
            Debug.Log("SetAllTypesSelected");
            _mainPlotRenderer.PlotLegendSelection.SetSelected(_mainPlotRenderer.PlotLegendSelection.LayoutItems.Except(new[] { _summaryItem }), false);
        }

        
        private void ToggleHierarchyExpanded() => SetHierarchyExpanded(!_hierarchyIsExpanded);
        
        /// <summary>
        /// Reorders the hierarchy; the plot is redrawn because tooltip grouping reads hierarchy
        /// activity.
        /// </summary>
        private void RearrangeAssets(HierarchyType type)
        {
            _hierarchy.SetHierarchyType(type);
            
            DirtyPlot();
        }

        private void RefreshHierarchyVisible() => SetHierarchyExpanded(_hierarchyIsExpanded);

        /// <summary>
        /// Sets the sidebar width (220 fullscreen, 160 windowed, 20 collapsed) and tweens the main
        /// container to start 16 units after it over 0.2 s. Collapsed gives an offset of 36.
        /// </summary>
        private void SetHierarchyExpanded(bool expanded)
        {
            _hierarchyIsExpanded = expanded;
            _showHierarchySidebarArrow.rectTransform.RotateArrowIcon(expanded, 180, 0, true);

            float width = expanded ? FullscreenOn ? _assetQuickViewFullscreenWidth : _assetQuickViewWidth : _assetQuickViewCollapsedWidth;
            float offset = width + _mainContainerSpacing;
            
            _hierarchySidebarFader.RectTr().DOSizeDelta(Vector2.right * width, .2f);
            DOTween.To(() => _mainContainer.offsetMin.x, t => _mainContainer.SetOffsetMinX(t), offset, .2f);
            // Hierarchy-only controls fade with the sidebar.
            FadeableElement.SetMultipleVisible(_hideHierarchyFaders, expanded);
        }

        /// <summary>
        /// Shows or hides everything tied to ownership data: the licensee panel, its toggle button,
        /// the tab strip inset (right offset −152 with data, −20 without) and company stacking.
        /// Hiding happens without a tween.
        /// </summary>
        void SetHasLicenseeDataVisuals(bool hasData)
        {
            _licenceesUi.SetActive(hasData);
            RefreshShowLicenseeButtonVisible();
            _plotTypeTabController.transform.GetChild(0).RectTr().SetOffsetMaxX(hasData ? -152 : -20);
            _stackByCompanyButton.interactable = hasData;
            SetLicenceesVisible(hasData, tween: hasData);
        }
        
        /// <summary>
        /// The toggle is shown only when loading is done and ownership data exists.
        /// </summary>
        private void RefreshShowLicenseeButtonVisible()
        {
            _showLicenceesButton.gameObject.SetActive(!_isLoading && _hasOwnershipData);
        }

        /// <summary>
        /// Unit options appear only on the production tab, since conversion applies only there.
        /// </summary>
        private void RefreshUnitOptionsVisible()
        {
            _unitRadioButtonGroup.RectTr.parent.gameObject.SetActive(!_isLoading && _isProductionTab);
        }

        /// <summary>
        /// Queues RefreshStacking for the next frame when the ownership flag changes.
        /// </summary>
        private void DirtyStackingOptions() => InputHandler.Instance.CallNextFrameId("portfolioview_RefreshStackingOptions", RefreshStacking);

        /// <summary>
        /// Rebuilds the stacking buttons on offer. Company requires ownership data, field requires
        /// more than one valid profile across all assets, and type is always offered. The group is
        /// shown only when more than one button applies, for example [field, type] for two valid
        /// profiles without ownership, but not [type] alone.
        /// </summary>
        void RefreshStackingOptions()
        {
            _stackOptionsCache.Clear();

            // Counts valid profiles whether active or not.
            int allProducing = _assetData.Values.Sum(d => d.Profiles.Values.SelectMany(l => l).Count(p => p.HasDataAndIsValid));
            if (_hasOwnershipData) _stackOptionsCache.Add(_stackByCompanyButton);
            if(allProducing > 1) _stackOptionsCache.Add(_stackByFieldButton);
            _stackOptionsCache.Add(_stackByTypeButton);

            _currentStackingButtons = _stackOptionsCache.ToArray();
            _stackOptionsCache.Clear();

            float spacing = 16;
            bool stackingButtonsVisible = _hasPlottableData && !_isLoading && _currentStackingButtons.Length > 1;
            _stackOptionsGroup.RectTr.parent.gameObject.SetActive(stackingButtonsVisible);
            if (stackingButtonsVisible)
            {
                _stackOptionsGroup.Init(_currentStackingButtons);
            }

            // The legend starts 16 units right of the stacking group when that group is visible,
            // otherwise at 0.
            _mainPlotRenderer.PlotLegendSelection.RectTr.anchoredPosition = new Vector2(stackingButtonsVisible ? _stackOptionsGroup.RectTr.Width() + spacing : 0, -4);

            RectTransform legend = _unitRadioButtonGroup.RectTr.parent.RectTr();
            legend.anchoredPosition = new Vector2(_mainPlotRenderer.PlotLegendSelection.RectTr.anchoredPosition.x + _mainPlotRenderer.PlotLegendSelection.RectTr.rect.width + spacing, legend.anchoredPosition.y);
            // Force position. Moving stackingButtonsVisible & legend anchoredPosition.x & .y above should be enough, but doesnt move :/
            legend.anchoredPosition = new Vector2(384, legend.anchoredPosition.y); 
            
            if(!stackingButtonsVisible) return;

            // Only offered buttons are shown; the group's indices follow _currentStackingButtons.
            foreach (UnityEngine.UI.Button b in new[] {_stackByCompanyButton, _stackByFieldButton, _stackByTypeButton})
            {
                b.gameObject.SetActive(_currentStackingButtons.Contains(b));
            }
        }

        private void ToggleLicenceesVisible() => SetLicenceesVisible(!_licenceesVisible);
        /// <summary>
        /// Opens or closes the licensee panel by tweening the plot's right offset to 0 (open) or
        /// 132 (closed) over 0.2 s, and fades the panel's controls to match.
        /// </summary>
        void SetLicenceesVisible(bool visible, bool tween = true)
        {
            _licenceesVisible = visible;
            _showLicenceesButtonArrow.RotateArrowIcon(visible, 0, 180, tween);
            
            float width = visible ? 0 : 132;
            
            DOTween.To(() => _mainPlotRenderer.RectTr.offsetMax.x, t => _mainPlotRenderer.RectTr.SetOffsetMaxX(t), width, .2f);
            FadeableElement.SetMultipleVisible(_hideLicenceesFaders, visible);
        }

        /// <summary>
        /// Loading is true while any asset still has a request in flight.
        /// </summary>
        private void RefreshIsLoading()
        {
            bool allLoaded = _assetData.Values.HasAny(d => d.IsLoading);
            
            SetIsLoading(allLoaded);
        }

        /// <summary>
        /// Updates every control that depends on loading. Each switch to not loading runs
        /// InitializePlotData and then company data and a redraw on the next frame, which is also
        /// what happens when Clear calls this with no assets.
        /// </summary>
        private void SetIsLoading(bool isLoading)
        {
            _isLoading = isLoading;
            
            _loadingBar.gameObject.SetActive(isLoading);
            _hierarchySidebarFader.SetVisible(!isLoading);
            
            // Re-applies the content flag so the plot controls follow the new loading state.
            SetHasAnyContent(_hasContent);
            RefreshUnitOptionsVisible();
            RefreshShowLicenseeButtonVisible();
            RefreshStackingOptions();
            RefreshShowTabs();

            // While loading, inputs are disabled and stale errors removed.
            if (isLoading)
            {
                RefreshIsInteractable();
                ClearError();
            }
            else
            {
                InitializePlotData();
                RefreshCompanyPlotData();
                DirtyLoadSelectedAssets();
            }
        }

        /// <summary>
        /// Sidebar visibility follows whether assets exist; the plot controls also need loading to
        /// be finished.
        /// </summary>
        void SetHasAnyContent(bool hasAnyContent)
        {
            _hasContent = hasAnyContent;
            _hierarchySidebarFader.gameObject.SetActive(hasAnyContent);
            _plotControlsContainer.gameObject.SetActive(hasAnyContent && !_isLoading);
        }

        /// <summary>
        /// Tabs are hidden during loading and while an error message is shown.
        /// </summary>
        private void RefreshShowTabs()
        {
            bool showTabs = !_hasError && !_isLoading;
            _plotTypeTabController.gameObject.SetActive(showTabs);
        }
        
        /// <summary>
        /// Regroups tooltip rows by stacking type. Asset stacking keeps the first two rows, then
        /// for each asset adds a header with the summed value and a group of that asset's rows with
        /// its prefix removed. Phase stacking expands each value group into one group per asset
        /// active in the hierarchy. Company stacking leaves rows unchanged.
        /// </summary>
        private ILabelPair[] TryOverridePlotTooltip(float year, ILabelPair[] tooltipRows)
        {
            if(!tooltipRows.HasContent()) return tooltipRows;
            
            _tooltipCache.Clear();
            bool addSums = _currentPlotTab == ProductionName;

            DataStackingType beforeSeriesType = ActiveStackingType;
            switch (beforeSeriesType)
            {
                case DataStackingType.Asset: // Assets, asset rows and value groups
                    _tooltipCache.Add(tooltipRows[0]);
                    _tooltipCache.Add(tooltipRows[1]);

                    foreach (AssetData d in _assetData.Values)
                    {
                        string assetName = d.Asset.NameRef;
                        // Rows are assigned to an asset by the text before the first ':', trimmed;
                        // "Alpha: Base" belongs to "Alpha".
                        ILabelPair[] profileRows = tooltipRows.Where(r => r.Label.Split(':')[0].Trim() == assetName).ToArray();

                        if (!profileRows.HasContent()) continue;
                        ILabelPair[] rows = CopyRows(assetName, profileRows).ToArray();
                        // Sums appear only on the production tab; other tabs get an empty header
                        // value.
                        string sum = addSums ? GetSum(rows).ToString(CultureInfo.InvariantCulture) : String.Empty;

                        _tooltipCache.Add(new LabelContentPair(assetName, sum));
                        _tooltipCache.Add(new LabelGroup ( rows ));
                    }

                    IEnumerable<ILabelPair> CopyRows(string asset, ILabelPair[] profileRows)
                    {
                        foreach (ILabelPair row in profileRows)
                        {
                            LabelContentPair pair = (LabelContentPair)row;

                            string newLabel = GetLabelWithoutAssetPrefix(asset, row.Label);
                            yield return new LabelContentPair(newLabel, pair.Content);

                            // Each profile row is followed by its value group, so the row after it
                            // is copied along with it.
                            int groupIndex = tooltipRows.GetIndex(row) + 1;
                            yield return tooltipRows[groupIndex];
                        }
                    }
                    return _tooltipCache.ToArray();

                case DataStackingType.Phase: // Phases, assets and value groups
                    for (int i = 0; i < tooltipRows.Length; i++)
                    {
                        ILabelPair prodRow = tooltipRows[i];
                        if (prodRow is LabelGroup prodGroup)
                        {
                            ILabelPair[] phaseRows = prodGroup.Items;

                            foreach (AssetData d in _assetData.Values)
                            {
                                // Assets switched off in the hierarchy get no group in the phase
                                // tooltip.
                                if (_hierarchy.GetIsActiveInHierarchy(d))
                                {
                                    string asset = d.Asset.NameRef;
                                    _tooltipCache.Add(new LabelGroup ( CopyPhaseRows(asset, phaseRows).ToArray() ));
                                }
                            }
                        }
                        else
                        {
                            _tooltipCache.Add(prodRow);
                        }
                    }
                    return _tooltipCache.ToArray();

                    IEnumerable<ILabelPair> CopyPhaseRows(string asset, ILabelPair[] profileRows)
                    {
                        ILabelPair[] assetRows = GetAssetPhaseRows(asset, profileRows).ToArray();
                        string sum = addSums ? GetSum(assetRows).ToString(CultureInfo.InvariantCulture) : String.Empty;

                        yield return new LabelContentPair(asset, sum);
                        yield return new LabelGroup ( assetRows );
                    }

                // Company tooltips pass through unchanged.
                case DataStackingType.Company: // Assets, value groups, assets and value groups
                    return tooltipRows;
                    
                default: throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Rows of one asset with the "asset:" prefix removed; rows of other assets are skipped.
        /// </summary>
        static IEnumerable<ILabelPair> GetAssetPhaseRows(string asset, ILabelPair[] profileRows)
        {
            foreach (ILabelPair row in profileRows)
            {
                if (row.Label.Split(':')[0].Trim() != asset) continue;

                LabelContentPair pair = (LabelContentPair)row;
                yield return new LabelContentPair(GetLabelWithoutAssetPrefix(asset, row.Label), pair.Content);
            }
        }
        /// <summary>
        /// Sums the numeric contents of label rows, with commas read as decimal points: "1,5" adds
        /// 1.5. Groups and non-numeric contents are skipped.
        /// </summary>
        static float GetSum(ILabelPair[] rows)
        {
            float sum = 0;
            foreach (ILabelPair row in rows)
            {
                LabelContentPair content = row as LabelContentPair;
                if (content == null) continue;
                
                if (float.TryParse(content.Content?.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out float value))
                {
                    sum += value;
                }
            }
            return sum;
        }

        /// <summary>
        /// Example: asset "Alpha" and label "Alpha: Base" give Substring(6) = " Base", trimmed to
        /// "Base".
        /// </summary>
        static string GetLabelWithoutAssetPrefix(string asset, string fullText)
        {
            return fullText.Substring(asset.Length + 1).Trim(); // Removes prefix "<asset>:". +1 for combined space
        }

        /// <summary>
        /// An empty message hides the error text.
        /// </summary>
        private void ClearError()
        {
            SetError(string.Empty);
        }

        /// <summary>
        /// Shows a non-blank message as an error (blank hides it) and updates interactivity. When
        /// the same error is already shown, setting it again also clears the plot.
        /// </summary>
        private void SetError(string message)
        {
            _hasError = !message.IsNullOrWhitespace();
            
            bool isSameMessage = _messageText.gameObject.activeSelf == _hasError && _messageText.text == message;
            
            _messageText.gameObject.SetActive(_hasError);
            _messageText.text = message;

            RefreshIsInteractable();

            if(_hasError && isSameMessage) ClearPlotData();
        }

        /// <summary>
        /// Inputs are usable only when not loading and not in error.
        /// </summary>
        private void RefreshIsInteractable()
        {
            bool isInteractable = !_isLoading && !_hasError;
            foreach (FadeableElement inputFader in _inputFaders)
            {
                inputFader.SetVisible(isInteractable);
            }
        }

        /// <summary>
        /// Either hover keeps the formulas requested; the delayed bool smooths the switch between
        /// button and table.
        /// </summary>
        private void RefreshFormulasVisible() => _showFormulasDelay?.Set(_formulaButtonHovered || _formulaContentHovered);
        
        /// <summary>
        /// Snapshot of the loaded assets, hierarchy state, ownership source and selected companies;
        /// InitializePlotData restores it when a scenario is loaded.
        /// </summary>
        public PortfolioViewSettings GetCurrentViewSettings()
        {
            HierarchySettings hierarchy = _hierarchy.GetSettings();
            
            OwnershipSettings ownershipSettings = new OwnershipSettings(_licenceesUi.Source, _licenceesUi.SelectedCompanies);

            return new PortfolioViewSettings(_assetData.Keys.ToArray(), hierarchy, ownershipSettings);
        }

        /// <summary>
        /// Every unit other than kboepd, including None, gets the mill. Sm3 o.e. label.
        /// </summary>
        private string HcLabel => _hcUnit == HcUnit.kboepd ? Kboepd : MillSm3oe;

        public const string Kboepd = "kboepd";
        
        /// <summary>
        /// Unit suffix per tab; emissions use the same text as their axis label. Unknown tabs
        /// throw.
        /// </summary>
        private string GetUnit(string tabType)
        {
            switch (tabType)
            {
                case ProductionName: return HcLabel;
                case CashFlowName: return CfUnit;
                case EmissionsName: return EmissionsUnit;
                
                default: throw new ArgumentOutOfRangeException(nameof(tabType), tabType, null);
            }
        }
        
        
        private string GetGraphLabel(string tabType)
        {
            switch (tabType)
            {
                case ProductionName: return HcLabel;
                case CashFlowName: return CfLabel;
                case EmissionsName: return EmissionsUnit;
                
                default: throw new ArgumentOutOfRangeException(nameof(tabType), tabType, null);
            }
        }

        
        /// <summary>
        /// Colour per tab and series type. Production uses the colour manager's hydrocarbon
        /// palette, with Summary in the theme colour, and unknown production types throw. Cash flow
        /// uses fixed colours and falls back to a random colour with a log entry. Emissions use
        /// fixed colours and fall back to white.
        /// </summary>
        private Color GetColor(string tabType, string colorName, ColorManager colorManager = null)
        {
            // The optional manager lets GetAllAvailable fetch the singleton once for a whole list.
            if (colorManager == null) colorManager = AppManagers.Singleton<ColorManager>.Instance;

            switch (tabType)
            {
                case ProductionName:
                {
                    if (colorName == "Summary") return _summaryColor;

                    string GetColorName()
                    {
                        switch (colorName)
                        {
                            case "Oil": return "oil";
                            case "Cond": return "condensate";
                            case "Gas": return "gas";
                            case "NGL": return "ngl";
                            case "Summary": return "oil equivalents";
                        }

                        throw new Exception("Can't find a matching color-name for: " + colorName);
                    }

                    return colorManager.GetColor("Custom hydrocarbon type", GetColorName()).ToUnityColor();
                }
                case CashFlowName:
                {
                    switch (colorName)
                    {
                        case "Revenue": return ColorTools.FromHex("#DB354E");
                        case "Post tax cash flow": return ColorTools.FromHex("#4557DA");
                        case "Tax payable": return ColorTools.FromHex("#898989");
                        case "Capex": return ColorTools.FromHex("#49C636");
                        case "Opex": return ColorTools.FromHex("#F8DB20");
                        case "Summary": return _summaryColor;
                    }

                    Debug.LogError("Can't find color for cash flow type: " + colorName);
                    return ColorTools.Random();
                }
                
                case EmissionsName:
                {
                    switch (colorName)
                    {
                        case "CO<sub><size=16>2</size></sub> Discharge (total)": return ColorTools.FromHex("#277A40");
                        case "NO<sub><size=16>x</size></sub> Discharge (total)": return ColorTools.FromHex("#763C7F");
                    }
                    
                    break;
                }

                default: throw new ArgumentOutOfRangeException(nameof(tabType), tabType, null);
            }

            return Color.white;
        }

        /// <summary>
        /// Capex and Opex are always drawn below zero and tax payable is inverted; every other
        /// type, including tab names, draws normally.
        /// </summary>
        private PlotDirection GetPlotDirection(string type)
        {
            switch (type)
            {
                case "Capex": return PlotDirection.ForceNegative;
                case "Opex": return PlotDirection.ForceNegative;
                case "Tax payable": return PlotDirection.Inverse;
                default: return PlotDirection.Standard;
            }
        }
        
        /// <summary>
        /// Post-tax cash flow is the only line; everything else is drawn as bars.
        /// </summary>
        private GraphPlotType GetPlotRenderType(string type)
        {
            switch (type)
            {
                case "Post tax cash flow": return GraphPlotType.Line;
                default: return GraphPlotType.Bar;
            }
        }
        
        /// <summary>
        /// Legend items that can be chosen for a tab and stacking type. Company stacking lists
        /// every licensee of the current source across assets, one entry per licensee per asset and
        /// without merging names; Asset and Phase list the tab's value types with their colours.
        /// </summary>
        private ColorLabelPair[] GetAllAvailable(string tabType, DataStackingType stackingType)
        {
            if (stackingType == DataStackingType.Company)
            {
                return _assetData.Values.Where(d => d.Shares.HasContent())
                    .SelectMany(d => d.Shares)
                    .Where(s => s.Source == _licenceesUi.Source)
                    .SelectMany(l => l.Licensees)
                    .Select(l => new ColorLabelPair(l.CompanyName, l.CompanyColor)).ToArray();
            }
            
            if (stackingType != DataStackingType.Asset && stackingType != DataStackingType.Phase) throw new ArgumentOutOfRangeException(nameof(stackingType), stackingType, null);
            
            ColorManager colorManager = AppManagers.Singleton<ColorManager>.Instance;
            return GetTypes(tabType).Select(n => new ColorLabelPair(n, GetColor(tabType, n, colorManager))).ToArray();
        }

        /// <summary>
        /// Distinct series types for a tab over every valid profile, active or not, in first-seen
        /// order.
        /// </summary>
        private string[] GetTypes(string tabType)
        {
            _typeCache.Clear();
            
            foreach (ProfileState profile in _assetData.Values.SelectMany(a => a.Profiles.Values.SelectMany(l => l)))
            {
                if (profile.HasDataAndIsValid)
                {
                    GraphValues[] plotData = GetGraphsByTabType(tabType, profile.Profile);
                    if (plotData != null)
                    {
                        foreach (GraphValues g in plotData)
                        {
                            if (!_typeCache.Contains(g.Type)) _typeCache.Add(g.Type);
                        }
                    }
                }
            }

            string[] result = _typeCache.ToArray();
            _typeCache.Clear();
            
            return result;
        }

        /// <summary>
        /// Re-applies the sidebar width, which differs in fullscreen.
        /// </summary>
        public override void OnSetFullscreen(bool fullscreenOn)
        {
            RefreshHierarchyVisible();
        }
        
        /// <summary>
        /// Clears the renderer and licensee panel. Expansion is only recorded here, and the next
        /// RefreshHierarchyVisible applies it.
        /// </summary>
        private void ClearPlotData()
        {
            _licenceesUi.SetActive(false);
            _hierarchyIsExpanded = true;
            _mainPlotRenderer.Clear();
            _licenceesUi.Clear();
        }

        /// <summary>
        /// Returns the modal to its empty state. It disposes asset data, resets the ownership flag,
        /// loading and error state, clears all plot models and the plot, drops the tab list and
        /// data flags, and forgets any pending scenario.
        /// </summary>
        private void Clear()
        {
            foreach (PlotSelection s in _savedPlotSelection)
            {
                s.Selection = null;
            }
            
            foreach (AssetData data in _assetData.Values)
            {
                data.Dispose();
            }
            
            _assetData.Clear();
            _profileSets.Clear();
            _hierarchy.ClearLayout();

            // Setting this false fires the ownership handlers, which hide the licensee visuals.
            _hasOwnershipData.Value = false;
            
            // With no assets this runs InitializePlotData, which finds no data and sets an error;
            // the ClearError call below removes it again.
            SetIsLoading(false);
            SetHasAnyContent(false);
            ClearError();
            RefreshIsInteractable();
            _formulasFader.HideImmediate();

            ClearPlotModels(plainModels: true, companyModels: true);
            ClearPlotData();

            // Done after ClearPlotModels, which needs the tab names to find the model slots.
            _plotTabs = null;
            
            _hasPlottableData = false;
            _hasProdData = false;
            _hasCfData = false;
            _hasEmissionsData = false;
            
            ClearPendingScenario();
        }
    }
}
