/*
 * Drives the legend strip of a graph: the entries for the selected items, a unit symbol label,
 * optional from and to scale labels, and a lock indicator. The unit label moves between the root
 * layout and the legend itself: it sits on the legend when the legend is shown with one or two
 * entries, and in the root layout otherwise. BaseInit sets up the legend with a shared label pool
 * and applies the application theme once; after that, the properties and SetSelection update the
 * strip.
 */
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting
{
    public class GraphLegendUi : MonoBehaviour
    {
        RectTransform? _rectTr;
        /// <summary>
        /// Looked up on first use and then cached.
        /// </summary>
        public RectTransform RectTr => _rectTr ??= gameObject.GetComponent<RectTransform>();

        [SerializeField]
        PlotInputLegendUi _legendUi = default!;

        [SerializeField]
        TMP_Text _unitLabel = default!;

        [SerializeField]
        Image _lockedIndicator = default!;

        [SerializeField]
        RectTransform _scaleContainer = default!;
        
        [SerializeField]
        TMP_Text _scaleFromLabel = default!;
        
        [SerializeField]
        TMP_Text _scaleToLabel = default!;

        [SerializeField]
        Image _border = default!;
        
        [Space]
        [SerializeField]
        TMP_Text[] _text = default!;

        bool _baseInited;
        /// <summary>
        /// While this is false, SetSelection does nothing.
        /// </summary>
        bool _showSelectionLegend;
        UnitType _unit;

        /// <summary>
        /// Safe to call more than once, since later calls only return this; the pool is handed on
        /// to the inner legend.
        /// </summary>
        public GraphLegendUi BaseInit(Pool<ColoredLabel> selectionUiPool)
        {
            if (_baseInited) return this;
            _baseInited = true;

            _legendUi.BaseInit(selectionUiPool);
                        
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        public void SetSelection(bool showLegend, IPlotItem?[]? selection)
        {
            // While the selection legend is turned off, the selection is ignored and the label
            // stays where the setter put it.
            if (!ShowSelectionLegend) return;
            
            // False for a null or an empty selection.
            var hasSelection = selection.HasContent();
            
            if (hasSelection && showLegend)
            {
                _legendUi.Init(items: selection!, minMax: ParameterData.None);
            }

            _legendUi.gameObject.SetActive(hasSelection && showLegend);

            // whether the legend is hidden, or has a lot of entries and needs to go in a small space
            if (!(hasSelection && showLegend) || selection!.Length > 2)
            {
                // For example, three entries leave no room on the legend, so the label goes to the
                // root; one or two entries keep it on the legend.
                SetUnitLabelParent(RectTr);
            }
            else
            {
                SetUnitLabelParent(_legendUi.RectTr);
            }
        }

        void SetUnitLabelParent(RectTransform parent)
        {
            _unitLabel.rectTransform.SetParent(parent);

            if (parent == RectTr)
            {
                // Index 1 places the label second in the root layout; the label takes part in
                // layout again and the root is rebuilt at once.
                _unitLabel.rectTransform.SetSiblingIndex(1);
                _unitLabel.GetComponent<LayoutElement>().ignoreLayout = false;
                LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            }
            else
            {
                // On the legend, the label is left out of layout and stretched to fill the
                // legend's rect, so it sits on top of the entries.
                _unitLabel.GetComponent<LayoutElement>().ignoreLayout = true;
                _unitLabel.rectTransform.Stretch();
            }
        }
        
        public bool ShowSelectionLegend
        {
            get => _showSelectionLegend;
            set
            {
                // Turning the legend off also moves the label back to the root; turning it on
                // leaves the label in place until the next SetSelection.
                _showSelectionLegend = value; 
                _legendUi.gameObject.SetActive(value);

                if (!_showSelectionLegend)
                {
                    SetUnitLabelParent(RectTr);
                }
            }
        }

        public UnitType Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                _unitLabel.text = PlotUtility.Symbol(value);
            }
        }
        
        public string ScaleFrom { set => _scaleFromLabel.text = value; }
        
        public string ScaleTo { set => _scaleToLabel.text = value; }
        
        public bool HasScale
        {
            get => _scaleContainer.gameObject.activeSelf;
            set
            {
                _scaleContainer.gameObject.SetActive(value);
            }
        }
            
        public bool HasLockedScale {
            get => _lockedIndicator.gameObject.activeSelf;
            set
            {
                _lockedIndicator.gameObject.SetActive(value);
                // The TMP margin is left, top, right, bottom, so this keeps a right margin of 14
                // while the lock indicator shows, and 0 otherwise.
                _unitLabel.margin = new Vector4(0f, 0f, value ? 14 : 0, 0f);
            }
        }
        
        public void SetTheme(IUiStyle style)
        {
            // Every text element is given the regular style, and the border takes the dark UI
            // colour of the theme.
            _legendUi.SetTheme(style);
            _text.StyleText(TextType.Regular);
            _unitLabel.StyleText(TextType.Regular);
            _scaleFromLabel.StyleText(TextType.Regular);
            _scaleToLabel.StyleText(TextType.Regular);
            _border.color = style.UiDark; 
        }
    }
}
