using Dorvorio.Pres.MonoBehaviours.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.TagsPanel
{
    /// <summary>
    /// The parts of the tags panel: a name field to add a tag, the list of tags (the selected one
    /// is the active tag), a delete button and the visibility choice.
    /// </summary>
    public class TagsPanelContent : MonoBehaviour
    {
        public TMP_InputField NewTagNameInput;
        public Button AddTagButton;
        public Components.ListSelectionInput.ListSelectionInput TagsInput;
        public Button DeleteTagButton;
        public TMP_Dropdown VisibilityDropdown;
    }
}
