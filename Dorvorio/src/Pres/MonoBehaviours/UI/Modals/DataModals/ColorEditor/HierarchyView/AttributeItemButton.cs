using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.HierarchyView
{
    /// <summary>
    /// One attribute in the colour editor's hierarchy: its name, the colour section it is mapped
    /// to (or "Not mapped"), and a mark while it is the attribute being edited.
    /// </summary>
    public class AttributeItemButton : MonoBehaviour
    {
        public TMP_Text AttributeLabel;
        [SerializeField] private TMP_Text _mappingLabel;
        [SerializeField] private Image _selectedIndicator;

        public void Init(string attributeName, string mappingName) => RefreshLabel(attributeName, mappingName);

        public void RefreshLabel(string attributeName, string mappingName)
        {
            AttributeLabel.text = attributeName;
            _mappingLabel.text = mappingName;
        }

        public void SetSelected(bool selected) => _selectedIndicator.gameObject.SetActive(selected);
    }
}
