using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs
{
    /// <summary>
    /// Draws axis graph models on a Graph Maker axis graph with a legend of the series. The x axis
    /// spans every point (at least MinScaleX); the y axis runs from the lowest to the highest
    /// stacked value per x of the series selected in the legend, or EmptyPlotScaleY without data.
    /// </summary>
    public class AxisPlotRenderer : MonoBehaviour
    {
        public class DrawSettings
        {
            public float HighlightGridXValue;
            public bool MergeLinePlots;
            public bool AddGroupSumsToTooltip;
            public FloatRange? MinScaleX;
            public bool ResetScaleY;
            public FloatRange? EmptyPlotScaleY;
            public bool ResetLegendSelection;
            public IEnumerable<ColorLabelPair> LegendSelection;
            /// <summary>
            /// The caller fills the legend itself; the series names are not put in it.
            /// </summary>
            public bool OverrideLegend;
        }

        [SerializeField] private WMG_Axis_Graph _graph;
        [SerializeField] private ColoredListSelectionInput _legendSelection;

        public ColoredListSelectionInput PlotLegendSelection => _legendSelection;
        public RectTransform RectTr => transform as RectTransform;
        public Func<float, ILabelPair[], ILabelPair[]> TryOverrideTooltip;
        public bool HasDrawnPlot { get; private set; }
        public StackingType StackingType { get; private set; }

        private AxisGraphModel[] _models = Array.Empty<AxisGraphModel>();
        private DrawSettings _settings = new DrawSettings();

        public void DrawPlot(AxisGraphModel[] models, DrawSettings settings)
        {
            _models = models ?? Array.Empty<AxisGraphModel>();
            _settings = settings ?? new DrawSettings();

            if (!_settings.OverrideLegend)
            {
                var items = _models.SelectMany(m => m.Graphs).GroupBy(g => g.Name)
                    .Select(g => new ColorLabelPair(g.Key, g.First().Color)).ToArray();
                _legendSelection.SetLayout(items);
                if (!_settings.ResetLegendSelection && _settings.LegendSelection != null)
                    _legendSelection.TrySetSelected(_settings.LegendSelection);
            }

            HasDrawnPlot = true;
            DirtyFilteredPlot();
        }

        /// <summary>
        /// Draws the last models again with the last settings.
        /// </summary>
        public void DirtyPlot()
        {
            if (HasDrawnPlot)
                DrawPlot(_models, _settings);
        }

        /// <summary>
        /// Rescales the axes to the series selected in the legend, keeping the legend as it is.
        /// </summary>
        public void DirtyFilteredPlot()
        {
            var selected = _legendSelection.HasSelection ? _legendSelection.Selection.Select(s => s.Label).ToArray() : null;
            var points = _models.SelectMany(m => m.Graphs)
                .Where(g => _settings.OverrideLegend || selected == null || selected.Contains(g.Name))
                .SelectMany(g => g.Points).Where(p => p.IsValid).ToArray();

            var scaleX = points.Length > 0
                ? new FloatRange(points.Min(p => p.Position.x), points.Max(p => p.Position.x))
                : _settings.MinScaleX ?? FloatRange.One;
            if (_settings.MinScaleX.HasValue)
                scaleX = new FloatRange(Mathf.Min(scaleX.From, _settings.MinScaleX.Value.From), Mathf.Max(scaleX.To, _settings.MinScaleX.Value.To));

            var stacks = points.GroupBy(p => p.Position.x).ToArray();
            var scaleY = stacks.Length > 0
                ? new FloatRange(Mathf.Min(0f, stacks.Min(s => s.Where(p => p.Position.y < 0).Sum(p => p.Position.y))),
                    Mathf.Max(0f, stacks.Max(s => s.Where(p => p.Position.y > 0).Sum(p => p.Position.y))))
                : _settings.EmptyPlotScaleY ?? FloatRange.One;

            _graph.xAxis.AxisMinValue = scaleX.From;
            _graph.xAxis.AxisMaxValue = scaleX.To;
            _graph.yAxis.AxisMinValue = scaleY.From;
            _graph.yAxis.AxisMaxValue = scaleY.To;
            _graph.Refresh();
        }

        /// <summary>
        /// Removes the drawn models and the legend.
        /// </summary>
        public void Clear()
        {
            _models = Array.Empty<AxisGraphModel>();
            HasDrawnPlot = false;
            _legendSelection.Clear();
        }

        public void SetStackingType(StackingType stackingType)
        {
            StackingType = stackingType;
            DirtyPlot();
        }

        public void SetTheme(IUiStyle style)
        {
            _legendSelection.SetTheme(style);
        }
    }
}
