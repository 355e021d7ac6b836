/*
 * Lists plot sources as menu rows in an OptionsLayout, with one row array built for each plot
 * type. Init clears the old arrays and builds rows for bar (every source), scatter and pie
 * (sources whose item type is in the PlotUtility sets). It then tells the selector which types
 * have rows and shows the rows of the default type. Switching the type in the selector replaces
 * the rows that are shown, and a note row appears when a type has no sources.
 */
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    public class GenericPlotSourcePopup : PopupPanel
    {
        [Space(10f)]
        [SerializeField]
        PlotTypeSelectorUi _plotTypeSelector = default!;

        [SerializeField]
        OptionsLayout _optionsLayout = default!;

        public Action<PlotType, PlotSource>? OnSourceSelected;
        /// <summary>
        /// Null when no source fits that plot type; SetPlotType then shows the note row.
        /// </summary>
        IMenuRow[]? _barPlots;
        IMenuRow[]? _scatterPlots;
        IMenuRow[]? _piePlots;
        bool _baseInited;

        /// <summary>
        /// A static scratch list shared by all instances; ToArray copies it, so the rows that are
        /// returned stay as they are when it is cleared again.
        /// </summary>
        static readonly List<IMenuRow> _plotSourceRowCache = new List<IMenuRow>();

        void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;

            _plotTypeSelector.Init(hasBarPlots: true, hasScatterPlots: true, hasPieChart: true);
            _plotTypeSelector.OnChanged = SetPlotType;
            // The layout is cleared only once; after that, each InitOptions call replaces what it
            // shows.
            _optionsLayout.Clear();
        }
        
        public void Init(PlotSource[] sources, PlotType defaultPlotType, bool showPlotTypeUi)
        {
            InitBase();
            Clear();

            // Each row is labelled with its item type name, and its click reports the plot type it
            // was built for, not the type the selector currently holds.
            IMenuRow[]? GetValidPlotSourceRow(PlotType plotType, Func<PlotSource, bool> supportsPlotType)
            {
                _plotSourceRowCache.Clear();
                
                foreach (var plotSource in sources.Where(supportsPlotType))
                {
                    _plotSourceRowCache.Add(new LabeledAction(PlotUtility.Name(plotSource.ItemType),
                        () => OnSourceSelected?.Invoke(plotType, plotSource)));
                }

                if (_plotSourceRowCache.Count == 0)
                {
                    return null;
                }

                return _plotSourceRowCache.ToArray();
            }

            _barPlots = GetValidPlotSourceRow(PlotType.Bar, _ => true);
            
            // Scatter and pie filter by item type alone, using the PlotUtility sets.
            _scatterPlots = GetValidPlotSourceRow(PlotType.Scatter, s => PlotUtility.ScatterPlotTypes.Contains(s.ItemType));
            
            _piePlots = GetValidPlotSourceRow(PlotType.Pie, s => PlotUtility.PieChartPlotTypes.Contains(s.ItemType));

            _plotTypeSelector.Init(
                hasBarPlots: _barPlots.HasContent(), 
                hasScatterPlots: _scatterPlots.HasContent(), 
                hasPieChart: _piePlots.HasContent()
            );
            
            _plotTypeSelector.SetPlotType(defaultPlotType);
            // After setting the selector, SetPlotType is called directly so that the rows for the
            // default type are shown.
            SetPlotType(defaultPlotType);
            // Hiding the selector comes after the default type is applied, so that type still
            // decides which rows appear.
            _plotTypeSelector.gameObject.SetActive(showPlotTypeUi);
        }

        void SetPlotType(PlotType plotType)
        {
            IMenuRow[]? GetOptions()
            {
                switch (plotType)
                {
                    case PlotType.Bar:    return _barPlots;
                    case PlotType.Scatter: return _scatterPlots;
                    case PlotType.Pie: return _piePlots;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(plotType), plotType, null);
                }
            }
            
            var options = GetOptions();
            // An empty or null array is replaced with a single note row.
            _optionsLayout.InitOptions(options.HasContent() ? options : new IMenuRow[] { new MenuRowText("No plot sources available", MenuRowTextType.Note) });
        }

        void ClickedSource(PlotSource source)
        {
            OnSourceSelected?.Invoke(_plotTypeSelector.SelectedPlotType, source);
        }

        /// <summary>
        /// Only resets the arrays; the layout keeps showing its rows until SetPlotType is called
        /// again.
        /// </summary>
        public void Clear()
        {
            _barPlots = null;
            _scatterPlots = null;
            _piePlots = null;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
        }
    }
}
