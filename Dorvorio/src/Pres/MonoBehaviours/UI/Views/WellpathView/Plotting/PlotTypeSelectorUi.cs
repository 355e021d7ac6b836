/*
 * Keeps the chosen plot type. Init wires the buttons once and sets which of them can be clicked. A
 * click or a direct SetPlotType call stores the type, recolours the buttons and raises OnChanged.
 * SetTheme stores the style that the recolouring needs.
 */
using System;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// Three buttons choosing bar, scatter or pie plots. A type without sources cannot be clicked.
    /// SetPlotType always raises OnChanged, also for the type already selected.
    /// </summary>
    public class PlotTypeSelectorUi : MonoBehaviour
    {
        [SerializeField] private Button _bar;
        [SerializeField] private Button _scatter;
        [SerializeField] private Button _pie;

        public PlotType SelectedPlotType { get; private set; } = PlotType.Bar;
        public Action<PlotType> OnChanged;

        private IUiStyle _style;
        /// <summary>
        /// Guards the listeners, so repeated Init calls do not add duplicate handlers.
        /// </summary>
        private bool _baseInited;

        /// <summary>
        /// Builds a new array on each access. Its order must follow the numeric PlotType values,
        /// because RefreshVisuals highlights button i when (int)SelectedPlotType equals i.
        /// </summary>
        private Button[] Buttons => new[] { _bar, _scatter, _pie };

        public void Init(bool hasBarPlots, bool hasScatterPlots, bool hasPieChart)
        {
            if (!_baseInited)
            {
                _baseInited = true;
                _bar.onClick.AddListener(() => SetPlotType(PlotType.Bar));
                _scatter.onClick.AddListener(() => SetPlotType(PlotType.Scatter));
                _pie.onClick.AddListener(() => SetPlotType(PlotType.Pie));
            }

            // Disabling a button does not change SelectedPlotType, and SetPlotType from code still
            // accepts a type whose button is disabled.
            _bar.interactable = hasBarPlots;
            _scatter.interactable = hasScatterPlots;
            _pie.interactable = hasPieChart;
        }

        public void SetPlotType(PlotType plotType)
        {
            SelectedPlotType = plotType;
            RefreshVisuals();
            OnChanged?.Invoke(plotType);
        }

        public void SetTheme(IUiStyle style)
        {
            _style = style;
            foreach (var button in Buttons)
                button.StyleSelectable(style);
            RefreshVisuals();
        }

        private void RefreshVisuals()
        {
            // Until SetTheme has run there is no style, so selection changes made before then
            // leave the button colours untouched; SetTheme later colours the current selection.
            if (_style == null)
                return;
            for (var i = 0; i < Buttons.Length; i++)
                Buttons[i].image.color = (int) SelectedPlotType == i ? _style.UiBlue : _style.UiMedium;
        }
    }
}
