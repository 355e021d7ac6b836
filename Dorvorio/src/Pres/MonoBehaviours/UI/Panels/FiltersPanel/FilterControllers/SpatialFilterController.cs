/*
 * Shows a spatial filter as a searchable dropdown of option names. The filter's value is the
 * NameGeoValue object, so the shown text is mapped back to the first option with that name. Option
 * changes rebuild the list like the string list filter, keeping the shown name if it is still
 * present. Unlike that filter, this one does not resize itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Sirenix.Utilities;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers
{
    public class SpatialFilterController : FilterController<List<NameGeoValue>, NameGeoValue>
    {
        [SerializeField] private SearchableDropdown _dropdown;

        protected override Action OnChanged { get; set; }

        protected override void InitController()
        {
            _dropdown.SetOptions(new List<string>(), 0);
            // The current value is found with NameGeoValue's own equality; if it is not found, the
            // first entry is selected.
            var index = FilterModel.OptionRange?.IndexOf(FilterModel.CurrentValue) ?? -1;
            if (index < 0) index = 0;
            InitDropdown(index);

            _dropdown.OnValueChanged = (index) =>
            {
                if (Model.IsActive) OnChanged?.Invoke();
            };

            FilterModel.OnOptionsChanged += () =>
            {
                // Names are compared, not objects, so a rebuilt list keeps the selection when an
                // option with the same name is still present.
                if (_dropdown.Options.Length > FilterModel.OptionRange?.Count) return;
                var value = _dropdown.ValueText;
                var list = FilterModel.OptionRange?.Select(x => x.Name).ToList();
                bool containsValue = list?.Any(o => o == value) ?? false;
                var index = containsValue ? list.IndexOf(value) : 0;
                InitDropdown(index);
            };
        }

        protected override void SetControllerValue(NameGeoValue value)
        {
            // Selection is by name, so of two options with the same name the dropdown can show
            // only one.
            if (FilterModel.OptionRange?.Count > 1)
                _dropdown.TrySetValue(value.Name);
        }

        private void InitDropdown(int value)
        {
            if (value < 0) value = 0;
            var list = FilterModel.OptionRange?.Select(x => x.Name).ToList();
            _dropdown.SetOptions(list, value);
            _dropdown.IsInteractable = FilterModel.OptionRange != null;
        }

        /// <summary>
        /// Returns the first option whose name equals the shown text, or null when none match.
        /// OptionRange must not be null here, since FirstOrDefault throws on a null source.
        /// </summary>
        protected override NameGeoValue Value() => FilterModel.OptionRange.FirstOrDefault(x => x.Name.Equals(_dropdown.ValueText));

        protected override void SetThemeInherited(IUiStyle style)
        {
            _dropdown.SetTheme(style, DropdownStyle.Regular);
        }
    }
}
