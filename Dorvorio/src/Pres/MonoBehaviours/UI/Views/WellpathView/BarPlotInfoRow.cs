/*
 * One legend or tooltip row with a color swatch, a name and an optional value. The plot-item
 * overload formats the value and passes the result on to the key/value/color overload. That
 * overload sets the texts, adjusts the layout to match and moves the row to the end of its parent.
 */
using System;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView
{
    public class BarPlotInfoRow : MonoBehaviour
    {  
        [SerializeField] private Image _colorPreview;
        [SerializeField] private TMP_Text _elementText;
        [SerializeField] private TMP_Text _valueText;
        
        public void SetTheme(IUiStyle style)
        {
            _elementText.StyleTextKeepSize();
            _valueText.StyleTextKeepSize();
        }

        public void SetContent(IPlotItem item, string displayName, UnitType unit, float? value, bool addUnit)
        {
            _colorPreview.gameObject.SetActive(true);
            _colorPreview.color = item.Color;
            _elementText.text = displayName;
            // With addUnit the unit symbol follows after one space; otherwise nothing is appended.
            var symbol = addUnit ? " " + PlotUtility.Symbol(unit) : string.Empty;
            // A null value is passed on as NaN, and any value PlotUtility.IsNull reports as empty
            // is shown as "--".
            var formattedValue = PlotUtility.IsNull(item.ItemType, value ?? double.NaN) ? "--" : value.Value.AutoFormatValue() + symbol;
            SetContent(displayName, formattedValue, item.Color);
        }

        public void SetContent(WellpathViewer.TooltipData data)
        {
            SetContent(data.Name, data.Value, data.Color);
        }

        public void SetContent(string key, string value, Color color)
        {
            _elementText.text = key;
            _valueText.text = value;
            _colorPreview.color = color;

            // Nearly transparent colors (alpha at most 0.01) count as no swatch, so the name loses
            // its 16-unit left indent.
            var colored = Math.Abs(color.a) > 0.01f;
            _elementText.margin = new Vector4(colored ? 16 : 0, 2, 2, 0);
            
            // Without a value the value text is hidden and the name may wrap across the freed
            // width.
            var hasValue = !value.IsNullOrWhitespace();
            _valueText.gameObject.SetActive(hasValue);
            _elementText.enableWordWrapping = !hasValue;

            // Rows end up in the order in which SetContent is called on them.
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
        }
    }
}
