using System;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences.Categories
{
    /// <summary>
    /// Settings of the map widgets: the unit the map ruler shows distances in.
    /// </summary>
    public class WidgetsPrefCat : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _header;
        [SerializeField]
        private TMP_Text _rulerUnitLabel;
        [SerializeField]
        private TMP_Dropdown _rulerUnitDropdown;

        public void Init()
        {
            // Option order is the Units enum's, as the dropdown index is stored as the unit.
            _rulerUnitDropdown.SetOptions(Enum.GetValues(typeof(RulerExtensions.Units)).Cast<RulerExtensions.Units>()
                .Select(unit => RulerExtensions.UnitNameShort[unit]).ToList());
            _rulerUnitDropdown.value = ApplicationSettings.UserPreferences.MapRulerUnit;
            _rulerUnitDropdown.onValueChanged.AddListener(index => ApplicationSettings.UserPreferences.MapRulerUnit = index);
        }

        public void SetTheme(IUiStyle style)
        {
            _header.StyleTextCustomSize(12);
            _rulerUnitLabel.StyleText(TextType.Regular);
            _rulerUnitDropdown.StyleDropdown(style);
        }
    }
}
