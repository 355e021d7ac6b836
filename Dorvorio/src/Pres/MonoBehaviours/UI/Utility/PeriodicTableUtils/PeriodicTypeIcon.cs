using Dorvorio.Models.WellLogs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
    /// <summary>
    /// Small badge telling the kind of a picked plot item (major or trace element, ratio, mineral
    /// …) by a short label, tinted with the item's colour when one is given.
    /// </summary>
    public class PeriodicTypeIcon : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _label;

        public void SetIcon(PlotItemType itemType)
        {
            _label.text = itemType switch
            {
                PlotItemType.MajorElement => "Maj",
                PlotItemType.TraceElement => "Tr",
                PlotItemType.RatioElement => "Rat",
                PlotItemType.Mineral => "Min",
                PlotItemType.Lithotype => "Lit",
                PlotItemType.Organic => "Org",
                PlotItemType.Gamma => "GR",
                _ => string.Empty
            };
        }

        public void SetOverrideColor(Color color)
        {
            _background.color = color;
        }
    }
}
