/*
 * Shows a string-valued filter as a searchable dropdown of the model's options. When the options
 * change, the list is rebuilt while keeping the displayed choice if it is still offered, or
 * falling back to the first entry. The selected text is the value sent to the model, and only
 * while the model is active.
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
    public class ListFilterController : FilterController<List<string>, string>
    {
        [SerializeField] private SearchableDropdown _dropdown;

        protected override Action OnChanged { get; set; }

        protected override void InitController()
        {
            _dropdown.SetOptions(new List<string>(), 0);
            // Falls back to the first entry when the options are null or the current value is not
            // among them.
            var index = FilterModel.OptionRange?.IndexOf(FilterModel.CurrentValue) ?? -1;
            if (index < 0) index = 0;

            InitDropdown(index);

            _dropdown.OnValueChanged = (index) =>
            {
                if (Model.IsActive) OnChanged?.Invoke();
            };

            FilterModel.OnOptionsChanged += () =>
            {
                // The rebuild is skipped when the new list is shorter than the shown one. Example:
                // showing B in [A,B,C], a new list [C,B,A,D] is rebuilt with B at index 1, while
                // [B,C] is ignored. With null options the comparison is false, so the dropdown is
                // set to no options and made non-interactive.
                if (_dropdown.Options.Length > FilterModel.OptionRange?.Count) return;
                var value = _dropdown.ValueText;
                var list = FilterModel.OptionRange;
                bool containsValue = list?.Any(o => o == value) ?? false;
                var index = containsValue ? list.IndexOf(value) : 0;
                InitDropdown(index);
            };
            
            //Resize this filter if neccesary
            var hasDescription = !Model.Description.IsNullOrWhitespace();
            // A Unity object converts to true whenever it is assigned, so the height is 24 only
            // when there is no dropdown and no description.
            RectTr.SetDeltaHeight(hasDescription || _dropdown ? 42 : 24);
        }
        
        protected override void SetThemeInherited(IUiStyle style)
        {
            _dropdown.SetTheme(style, DropdownStyle.Regular);
        }

        protected override void SetControllerValue(string value)
        {
            // Only pushed when there are at least two options; null options also fail this check.
            if (FilterModel.OptionRange?.Count > 1)
                _dropdown.TrySetValue(value);
        }

        private void InitDropdown(int value)
        {
            if (value < 0) value = 0;

            _dropdown.SetOptions(FilterModel.OptionRange, value);
            _dropdown.IsInteractable = FilterModel.OptionRange != null;
        }

        protected override string Value() => _dropdown.ValueText;
    }
}
