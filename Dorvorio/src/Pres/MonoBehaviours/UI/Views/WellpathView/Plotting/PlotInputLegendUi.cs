/*
 * Rebuilds a plot legend on each Init. Labels from the previous call go back to the pool, then one
 * label per non-null item is taken, parented under _itemsLayout in item order and initialised. The
 * min-max text shows only when the parameters carry a range. BaseInit must run first to supply the
 * pool.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    /// <summary>
    /// Legend of a plot's selected items: one coloured label per item, taken from a shared pool,
    /// and the value range when the parameters have one.
    /// </summary>
    public class PlotInputLegendUi : MonoBehaviour
    {
        [SerializeField] private RectTransform _itemsLayout;
        [SerializeField] private TMP_Text _minMaxText;

        public RectTransform RectTr => (RectTransform) transform;

        private Pool<ColoredLabel> _pool;
        private readonly List<ColoredLabel> _activeLabels = new List<ColoredLabel>();

        public PlotInputLegendUi BaseInit(Pool<ColoredLabel> pool)
        {
            _pool = pool;
            return this;
        }

        public void Init(IPlotItem[] items, ParameterData minMax)
        {
            // Returning the labels first lets the pool hand the same ones back below, so repeated
            // Init calls do not keep growing the number of labels.
            foreach (var label in _activeLabels)
                _pool.Return(label);
            _activeLabels.Clear();

            foreach (var item in items)
            {
                if (item == null) continue;
                var label = _pool.Get();
                // Passing false keeps the label's local position, rotation and scale instead of
                // adjusting them to preserve its world placement.
                label.transform.SetParent(_itemsLayout, false);
                label.transform.SetAsLastSibling();
                label.Init(item, false);
                label.gameObject.SetActive(true);
                _activeLabels.Add(label);
            }

            _minMaxText.gameObject.SetActive(minMax.HasRange);
            if (minMax.HasRange)
                _minMaxText.text = $"{minMax.Range.From.AutoFormatValue()} - {minMax.Range.To.AutoFormatValue()}";
        }

        public void SetTheme(IUiStyle style)
        {
            _minMaxText.StyleTextKeepSize();
            // Reaches only the labels active at the time of the call.
            foreach (var label in _activeLabels)
                label.SetTheme(style);
        }
    }
}
