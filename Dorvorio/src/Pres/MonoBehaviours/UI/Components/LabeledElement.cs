/*
 * Exposes the parts of a labelled input prefab and styles them together. SetTheme styles the
 * label, then each element that is set, skipping empty fields, so one call works for any variant
 * of the prefab.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// A label above one input element. A prefab sets only the element it uses (an input field, a
    /// dropdown, a searchable dropdown or a plain value text); the others stay empty.
    /// </summary>
    public class LabeledElement : MonoBehaviour
    {
        [SerializeField] private TMP_Text _label;
        [SerializeField] private TMP_InputField _inputFieldTmp;
        [SerializeField] private InputField _inputField;
        [SerializeField] private TMP_Dropdown _dropdownTmp;
        [SerializeField] private Dropdown _dropdown;
        [SerializeField] private SearchableDropdown _searchableDropdown;
        [SerializeField] private TMP_Text _text;

        public TMP_Text LabelElement => _label;
        public TMP_InputField InputFieldTmp => _inputFieldTmp;
        public InputField InputField => _inputField;
        public TMP_Dropdown DropdownTmp => _dropdownTmp;
        public Dropdown Dropdown => _dropdown;
        public SearchableDropdown SearchableDropdown => _searchableDropdown;
        public TMP_Text Text => _text;

        public string Label
        {
            // Reads and writes the label text; needs _label set on the prefab.
            get => _label.text;
            set => _label.text = value;
        }

        public void SetTheme(IUiStyle style)
        {
            // The label is always styled; each element below is styled only if present, TMP and
            // legacy UI alike.
            _label.StyleText(TextType.SmallLabel);
            if (_inputFieldTmp) _inputFieldTmp.StyleInputField(style);
            if (_inputField) _inputField.StyleInputField(style);
            if (_dropdownTmp) _dropdownTmp.StyleDropdown(style);
            if (_dropdown) _dropdown.StyleDropdown(style);
            if (_searchableDropdown) _searchableDropdown.SetTheme(style);
            if (_text) _text.StyleText();
        }
    }
}
