/*
 * Shows the plot sources of one well as a list of fixed items grouped under headed sections, and
 * rebuilds that list whenever the user picks bar, scatter or pie in the plot type selector.
 * InitSources reads the well's sources and the well's failure and loading checks, and splits the
 * sources into one array per plot type. SetPlotType then calls SetSources with the matching array,
 * which marks each item as broken or loading. Sections with nothing visible are hidden, and
 * clicking an item raises OnSourceSelected with the plot type selected at that moment. InitSources
 * has to run before any plot type is applied, because SetSources calls the delegates and reads the
 * arrays that InitSources sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assert = UnityEngine.Assertions.Assert;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    public partial class CuttingsPlotSourcePopup : PopupPanel
    {
        /// <summary>
        /// Its OnChanged is wired to SetPlotType in InitBase, and its current value is read when an
        /// item is clicked.
        /// </summary>
        [Space(10f)]
        [SerializeField]
        PlotTypeSelectorUi _plotTypeSelector = default!;

        /// <summary>
        /// Rebuilt at once after the items change, so the popup is sized correctly before it fades
        /// back in.
        /// </summary>
        [Space]
        [SerializeField]
        RectTransform _sourcesLayout = default!;

        [SerializeField]
        FadeableElement _sourcesLayoutFader = default!;

        /// <summary>
        /// Fixed scene items rather than pooled ones; InitBase gives each of them its PlotType and
        /// Label once.
        /// </summary>
        [Header("RWI")]
        [SerializeField]
        PlotSourceItemUi _majorElements = default!;

        [SerializeField]
        PlotSourceItemUi _traceElements = default!;

        [SerializeField]
        PlotSourceItemUi _elementRatios = default!;

        [Space]
        [SerializeField]
        PlotSourceItemUi _groupMinerals = default!;

        [SerializeField]
        PlotSourceItemUi _detailedMineralList = default!;

        [SerializeField]
        RectTransform _lithotypesSubContainer = default!;

        [SerializeField]
        PlotSourceItemUi _mainMineralsByLithoptypes = default!;

        [SerializeField]
        PlotSourceItemUi _averegeGrainSizeByLithotypes = default!;

        [SerializeField]
        PlotSourceItemUi _lithotypeNumCut = default!;

        [SerializeField]
        PlotSourceItemUi _lithotypeCutDiameter = default!;

        [SerializeField]
        PlotSourceItemUi _lithotypeVolumePercentage = default!;

        [SerializeField]
        PlotSourceItemUi _gammaRayByLithotypes = default!; 

        [Space]
        [SerializeField]
        PlotSourceItemUi _toc = default!;

        [SerializeField]
        PlotSourceItemUi _xrd = default!;

        [SerializeField]
        PlotSourceItemUi _specCam = default!;

        [Header("Other")]
        [SerializeField]
        RectTransform _otherSourcesLayout = default!;

        /// <summary>
        /// The pool clones this prefab under _otherSourcesLayout.
        /// </summary>
        [Header("Prefabs")]
        [SerializeField]
        PlotSourceItemUi _itemPrefab = default!;

        /// <summary>
        /// The parent of each header is a section; SetSources hides a section when the item
        /// container at child index 1 has no active children.
        /// </summary>
        [Space]
        [SerializeField]
        TMP_Text[] _headerText = default!;

        [SerializeField]
        TMP_Text[] _text = default!;

        [SerializeField]
        Image[] _borders = default!;

        /// <summary>
        /// Builds a new array on each access. A new fixed item must be added here, or it will not
        /// be BaseInit'd, themed, or hidden when the list resets.
        /// </summary>
        PlotSourceItemUi[] AllItems => new[]
        {
            _majorElements, 
            _traceElements, 
            _elementRatios, 
            _toc, 
            _xrd, 
            _specCam, 
            _groupMinerals, 
            _mainMineralsByLithoptypes, 
            _detailedMineralList, 
            _averegeGrainSizeByLithotypes, 
            _lithotypeNumCut, 
            _lithotypeCutDiameter, 
            _lithotypeVolumePercentage,
            _gammaRayByLithotypes
        };
        
        /// <summary>
        /// Null until InitBase creates it.
        /// </summary>
        Pool<PlotSourceItemUi>? _itemsPool;
        /// <summary>
        /// Receives the plot type that is selected when the click happens, not the one that was
        /// selected when the list was built.
        /// </summary>
        public Action<PlotType, PlotSource>? OnSourceSelected;

        /// <summary>
        /// Filled by InitSources: the bar array holds every source, and the scatter and pie arrays
        /// are filtered subsets of it.
        /// </summary>
        PlotSource[] _barSources = default!;
        PlotSource[] _scatterSources = default!;
        PlotSource[] _pieSources = default!;
        /// <summary>
        /// Both delegates come from the well's data in InitSources, and SetSources calls them for
        /// each source.
        /// </summary>
        Func<PlotSource, bool> _checkBadSource = default!;
        Func<PlotSource, BoolWatchable> _getIsLoading = default!;
        PlotType _selectedPlotType => _plotTypeSelector.SelectedPlotType;
        bool _baseInited;

        void InitBase()
        {
            // This guard makes initialisation idempotent. InitSources, SetThemeInherited and SetPlotType
            // all call this method, so whichever runs first does the one-time setup.
            if (_baseInited) return;
            _baseInited = true;

            // Turns on every plot type for now; InitSources initialises the selector again with
            // the real availability when the selector is shown.
            _plotTypeSelector.Init(hasBarPlots: true, hasScatterPlots: true, hasPieChart: true);
            _plotTypeSelector.OnChanged = SetPlotType;
            
            // Pooled items are activated when taken and deactivated when returned, so an item
            // sitting in the pool is never visible.
            _itemsPool = new Pool<PlotSourceItemUi>(
                constructor: () => Instantiate(_itemPrefab, _otherSourcesLayout).BaseInit(),
                onGet: i =>
                {
                    i.gameObject.SetActive(true);
                },
                onReturn: i =>
                {
                    i.gameObject.SetActive(false);
                });

            foreach (var item in AllItems)
            {
                // BaseInit runs on every fixed item before any PlotType or Label is set on it.
                item.BaseInit();
            }
            
            _majorElements.PlotType = PlotItemType.MajorElement;
            _majorElements.Label = PlotUtility.Name(PlotItemType.MajorElement);

            _traceElements.PlotType = PlotItemType.TraceElement;
            _traceElements.Label = PlotUtility.Name(PlotItemType.TraceElement);

            _elementRatios.PlotType = PlotItemType.RatioElement;
            _elementRatios.Label = PlotUtility.Name(PlotItemType.RatioElement);

            _toc.PlotType = PlotItemType.Organic;
            _toc.Label = PlotUtility.Name(PlotItemType.Organic);

            // Several items share the Mineral or Lithotype item type, so these items get fixed
            // labels to tell them apart instead of the PlotUtility name.
            _groupMinerals.PlotType = PlotItemType.Mineral;
            _groupMinerals.Label = "Minerals";

            _detailedMineralList.PlotType = PlotItemType.Mineral;
            _detailedMineralList.Label = "Detailed minerals";
            
            _mainMineralsByLithoptypes.PlotType = PlotItemType.Mineral;
            _mainMineralsByLithoptypes.Label = "Main minerals";
            
            _averegeGrainSizeByLithotypes.PlotType = PlotItemType.Mineral;
            _averegeGrainSizeByLithotypes.Label = "Main minerals grain size";

            _lithotypeNumCut.PlotType = PlotItemType.Lithotype;
            _lithotypeNumCut.Label = "Number of cuttings";
            
            _lithotypeCutDiameter.PlotType = PlotItemType.Lithotype;
            _lithotypeCutDiameter.Label = "Average cuttings size (micron)";
            
            _lithotypeVolumePercentage.PlotType = PlotItemType.Lithotype;
            _lithotypeVolumePercentage.Label = "Cuttings volume (%)";
            
            _gammaRayByLithotypes.PlotType = PlotItemType.Gamma;
            _gammaRayByLithotypes.Label = "Gamma ray";

            _xrd.PlotType = PlotItemType.Mineral;
            _xrd.Label = PlotUtility.Name(PlotItemType.Mineral);

            _specCam.PlotType = PlotItemType.Mineral;
            _specCam.Label = "Minerals";
            // The spectral camera item is shown but is set to not be clickable.
            _specCam.Interactable = false;
        }
        
        /// <summary>
        /// Hides the plot type selector; the list still follows plotType.
        /// </summary>
        public void SetSourcesWithoutPlotType(WellpathViewer well, PlotType plotType, PlotSource activeSource)
        {
            InitSources(well, plotType, false);
        }

        /// <summary>
        /// Shows the plot type selector, with availability based on which filtered arrays are
        /// non-empty.
        /// </summary>
        public void SetCreateFromWellLabel(WellpathViewer well, PlotType defaultPlotType)
        {
            InitSources(well, defaultPlotType, true);
        }

        void InitSources(WellpathViewer well, PlotType defaultPlotType, bool showPlotTypes)
        {
            InitBase();

            // Stored so that each later SetSources can mark items as broken or still loading.
            _checkBadSource = well.LanmedexData.CheckFailedLoading;
            _getIsLoading = well.LanmedexData.GetIsLoading;
            
            _plotTypeSelector.gameObject.SetActive(showPlotTypes);

            var sources = well.LanmedexPlotSources;
            
            // For example, a RatioElement source passes neither ScatterPlotValid nor
            // PieChartValid, so it appears only in the bar list.
            _barSources = sources.ToArray();
            _scatterSources = _barSources.Where(ScatterPlotValid).ToArray();
            _pieSources = _barSources.Where(PieChartValid).ToArray();
            
            if (showPlotTypes)
            {
                // Passes whether each array has any content, so the selector knows which plot
                // types have sources.
                _plotTypeSelector.Init(hasBarPlots: _barSources.HasContent(), hasScatterPlots: _scatterSources.HasContent(),
                    hasPieChart: _pieSources.HasContent());
            }
            
            _plotTypeSelector.SetPlotType(defaultPlotType);
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            InitBase();
            SmartPositionOnUpdate = true;
            
            _plotTypeSelector.SetTheme(style);

            foreach (var item in AllItems)
            {
                item.SetTheme(style);
            }

            _text.StyleTextKeepSize();
            foreach (var headerText in _headerText)
            {
                headerText.StyleTextKeepSize();
                headerText.color = style.UiBlue;
            }

            foreach (var border in _borders)
            {
                border.color = style.IconColor.Alpha(0.5f);
            }
        }

        void SetPlotType(PlotType plotType)
        {
            // Maps the plot type to the matching array; any other enum value throws.
            PlotSource[] GetSources()
            {
                switch (plotType)
                {
                    case PlotType.Bar:
                        return _barSources;
                    case PlotType.Scatter:
                        return _scatterSources;
                    case PlotType.Pie:
                        return _pieSources;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(plotType), plotType, null);
                }
            }
            
            InitBase();
            // The list is hidden at once, refilled and laid out while hidden, and then faded in,
            // so the change of content is not seen mid-layout.
            _sourcesLayoutFader.HideImmediate();
            SetSources(GetSources(), _checkBadSource);
            // The inner layout is rebuilt first because the popup's own RectTr size depends on it.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_sourcesLayout);
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            _sourcesLayoutFader.Show();
        }
        
        void SetSources(PlotSource[]? sources, Func<PlotSource, bool> checkBadSource)
        {
            // Returns the generic items to the pool, which deactivates them, and empties the
            // tracking list.
            _activeGenericItems.ReturnToPoolAndClear(_itemsPool);

            // Every fixed item is hidden and its handler is dropped, so only the current sources
            // are shown and a hidden item keeps no stale click closure.
            foreach (var item in AllItems)
            {
                item.gameObject.SetActive(false);
                item.OnClick = null;
            }
            
            if (sources != null)
            {
                foreach (var source in sources)
                {
                    // The item returned for the source becomes visible, and its flags come from
                    // the delegates stored by InitSources.
                    var item = CreatePlotItemUi(source);
                    item.IsBroken = _checkBadSource(source);
                    item.IsLoading = _getIsLoading(source);
                    item.gameObject.SetActive(true);
                    // The foreach variable is new on each loop pass, so each closure keeps its own
                    // source; the plot type is read when the click happens.
                    item.OnClick = () => OnSourceSelected?.Invoke(_selectedPlotType, source);
                }
            }

            foreach (var headerText in _headerText)
            {
                var headerObj = headerText.transform.parent;
                // A section stays visible only if at least one of its items is active; for
                // example, a pie list with no lithotype sources hides the lithotype header.
                headerObj.gameObject.SetActive(headerObj.GetChild(1).Children().Count(c => c.gameObject.activeSelf) > 0);
            }
            // The outer container of the mineral group is shown or hidden together with the group
            // item.
            _groupMinerals.transform.parent.parent.gameObject.SetActive(_groupMinerals.gameObject.activeSelf);

            // The container of the pooled generic items is deactivated on every call.
            _otherSourcesLayout.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Holds the pooled items that are currently taken out; SetSources empties it at the start.
        /// </summary>
        readonly List<PlotSourceItemUi> _activeGenericItems = new List<PlotSourceItemUi>();

        /// <summary>
        /// Rejects ratio elements and grain size by lithotype. For example, a source whose input
        /// type is LithotypeByCutNumber returns false whatever its item type.
        /// </summary>
        public static bool ScatterPlotValid(PlotSource source)
        {
            return
                source.ItemType != PlotItemType.RatioElement &&
                source.InputType != PlotInputType.GrainSizeByLithotype &&
                
                // only show sources with data across the whole of the term range
                source.InputType != PlotInputType.LithotypeByCutNumber &&
                source.InputType != PlotInputType.LithotypeByCutSize &&
                source.InputType != PlotInputType.LithotypeByCutSizePercentage;
        }

       
        /// <summary>
        /// A source is rejected if any single check fails, so a Mineral source with SingleValue
        /// input still returns false.
        /// </summary>
        public static bool PieChartValid(PlotSource source)
        {
            return
                source.ItemType != PlotItemType.Gamma &&
                source.ItemType != PlotItemType.Organic &&
                source.ItemType != PlotItemType.RatioElement &&

                // don't really suit a pie chart comparison
                source.ItemType != PlotItemType.PorPerm &&
                source.InputType != PlotInputType.SingleValue &&

                // don't show any source which has a known lack of coverage for part or whole of the term range
                source.InputType != PlotInputType.LithotypeByCutSize &&
                source.InputType != PlotInputType.GrainSizeByLithotype; 
        }
    }
}
