/*
 * Builds a form for a new project. Init wires the create button, fills the type and sharing
 * dropdowns from fixed option lists and sets the tab order, and SetTheme restyles the serialized
 * text, dropdown, input, scroll and button elements for a UI style.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
  public class NewProjectModal : ModalBase
  {
    [SerializeField] private Button _cancelButton;
    [SerializeField] private Button _createButton;
    [SerializeField] private InputField _nameInputField;
    [SerializeField] private InputField _descriptionInputField;
    [SerializeField] private Dropdown _projectTypeDropdown;
    [SerializeField] private Dropdown _projectShareSettingsDropdown;

    [Header("Stylables")]
    [SerializeField] private TextMeshProUGUI[] _textElements;
    [SerializeField] private Dropdown[] _dropdownElements;
    [SerializeField] private InputField[] _inputFields;
    [SerializeField] private ScrollRect _usersScrollRect;

    public override string ModalHeader => "New Project";
    public override Vector2 ModalSize => new(400f, 300f);

    public override void Init()
    {
      _createButton.onClick.AddListener(AddProject);

      var projectTypes = new[] { "Standard", "APA", "Farm in", "Farm out" };
      var projectShareSettings = new[] { "Private", "Organization", "Public" };

      _projectTypeDropdown.SetOptions(projectTypes);
      _projectShareSettingsDropdown.SetOptions(projectShareSettings);

      // The order of this array is the tab order, running from the name field to the create
      // button.
      GetComponent<SelectableTabber>()
        .InitTabbing(new[]
        {
          _nameInputField.GetComponent<Selectable>(),
          _descriptionInputField,
          _projectTypeDropdown,
          _projectShareSettingsDropdown,
          _cancelButton,
          _createButton
        });
    }

    public override void SetTheme(IUiStyle style)
    {
      foreach (var text in _textElements)
      {
        // Restyles each text at its own current size truncated to a whole number, so a size of
        // 14.6 becomes 14.
        text.StyleTextCustomSize((int)text.fontSize);
      }
      
      foreach (var dropdown in _dropdownElements)
        dropdown.StyleDropdown(style, DropdownStyle.Regular);
      
      foreach (var inputField in _inputFields)
        inputField.StyleInputField(style);

      _usersScrollRect.StyleScrollRect(style);
      _cancelButton.StyleSelectable(style, DropdownStyle.Regular);
      _createButton.StyleSelectable(style, DropdownStyle.Regular);
    }

    private void AddProject()
    {
      IsValidated(_nameInputField.text);
    }
    
    /// <summary>
    /// Only the exact empty string fails; text made only of whitespace passes.
    /// </summary>
    private bool IsValidated(string input)
    {
      return input != "";
    }
  }
}
