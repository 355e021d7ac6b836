/*
 * Fills one row of a build preview. Init writes the wellbore name and hands each count to its
 * PlotTypeIcon; SetTheme styles the label and the three icons. GetGraphics lists every Graphic in
 * the row.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Entry
{
    /// <summary>
    /// One wellbore of a saved well-view build: its name and how many log graphs, scatter plots
    /// and pie charts it has.
    /// </summary>
    public class WellPreviewUi : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameLabel;
        [SerializeField] private PlotTypeIcon _logGraphs;
        [SerializeField] private PlotTypeIcon _scatterPlots;
        [SerializeField] private PlotTypeIcon _pieCharts;

        /// <summary>
        /// The counts pass through unchecked; what a zero or negative count shows is decided by
        /// PlotTypeIcon.Init.
        /// </summary>
        public void Init(string wellboreName, int numLogGraphs, int numScatterPlots, int numPieCharts)
        {
            _nameLabel.text = wellboreName;
            _logGraphs.Init(numLogGraphs);
            _scatterPlots.Init(numScatterPlots);
            _pieCharts.Init(numPieCharts);
        }

        public void SetTheme(IUiStyle style)
        {
            _nameLabel.StyleText();
            _logGraphs.SetTheme(style);
            _scatterPlots.SetTheme(style);
            _pieCharts.SetTheme(style);
        }

        /// <summary>
        /// Yields lazily: the name label first, then each icon's graphics in log, scatter, pie
        /// order. Every enumeration walks the icons again.
        /// </summary>
        public IEnumerable<Graphic> GetGraphics()
        {
            yield return _nameLabel;
            foreach (var icon in new[] { _logGraphs, _scatterPlots, _pieCharts })
                foreach (var graphic in icon.GetGraphics())
                    yield return graphic;
        }
    }
}
