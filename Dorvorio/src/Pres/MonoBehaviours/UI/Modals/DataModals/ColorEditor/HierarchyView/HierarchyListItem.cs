/*
 * Builds one collapsible group of the attribute hierarchy: a parent toggle with a label and, for
 * each child attribute, a button showing its mapped color section or "Not mapped". Clicking a
 * child reports the parent and child names, stores that button in a static field shared by every
 * group, then raises OnAttributeButtonSelected so listeners can call RefreshButtonIndicator on
 * each group. Toggling the parent shows or hides the children and raises hierarchyLayoutUpdated,
 * which HierarchyView uses to rebuild its layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Managers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.HierarchyView {
    public class HierarchyListItem : MonoBehaviour {
        [SerializeField] private Toggle _hierarchyParenttToggle;
        [SerializeField] private Button _hierarchyChildButtonPrefab;
        [SerializeField] private RectTransform _expandToggleArrow;
        [SerializeField] private TMP_Text _hierarchyParentlabel;
        [SerializeField] private RectTransform _hierarchychildrenContainer;
        public List<Button> AttributesButtonList;
        /// <summary>
        /// Receives the parent label and the clicked child's label text.
        /// </summary>
        public Action<string, string> OnAttributeItemSelected;
        public Action OnAttributeButtonSelected;
        /// <summary>
        /// The attribute last clicked in any group; only it shows as selected.
        /// </summary>
        private static Button _selectedButton;
        public Action hierarchyLayoutUpdated;

        public HierarchyListItem Init(string parentLabel, List<string> childOptions) {
            _hierarchyParentlabel.text = parentLabel;
            // The expand arrow shows only when there is at least one child.
            _expandToggleArrow.gameObject.SetActive(childOptions.HasContent());

            //setup children
            foreach (var optionText in childOptions) {
                //Check if the value is mapped or not.
                var colorName = ColorManager.Instance.ColorAttributeName(optionText);
                var attributeColorStatus = ColorManager.Instance.ColorSections.Contains(colorName)
                    ? colorName
                    : "Not mapped";

                // The instance is created with world position kept, so its scale is reset to 1
                // right after.
                var childButton = Instantiate(_hierarchyChildButtonPrefab, _hierarchychildrenContainer, true);
                childButton.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f); //UnityInstantiate Workaround
                childButton.transform.transform.GetComponent<AttributeItemButton>().Init(optionText, attributeColorStatus);
                childButton.gameObject.SetActive(true);

                childButton.onClick.AddListener(() => {
                    // The child name is read from the button's first child at click time, not from
                    // the captured optionText.
                    OnAttributeItemSelected?.Invoke(_hierarchyParentlabel.text, childButton.transform.GetChild(0).GetComponent<TMP_Text>().text);
                    // Set before OnAttributeButtonSelected so listeners that refresh indicators
                    // see the new selection.
                    _selectedButton = childButton;
                    OnAttributeButtonSelected?.Invoke();
                });

                AttributesButtonList.Add(childButton);
            }

            // The listener is added before isOn is set, so a toggle that starts off calls
            // SetExpanded(true) and the children appear.
            _hierarchyParenttToggle.onValueChanged.AddListener(SetExpanded);
            _hierarchyParenttToggle.isOn = true;

            // Runs after the loop because SetTheme styles every button already in
            // AttributesButtonList.
            SetTheme(ApplicationSettings.Theme.UiStyle);

            return this;
        }

        private void SetTheme(IUiStyle style) {
            _hierarchyParenttToggle.SetSelectableColors(SelectableStyle.Icon);

            foreach (var attributeButton in AttributesButtonList) {
                var attributeItemTextObject= attributeButton.transform.GetChild(0).GetComponent<TMP_Text>();
                attributeButton.StyleLink(attributeItemTextObject, style);
            }
        }

        /// <summary>
        /// Raises hierarchyLayoutUpdated after the container's visibility changes so the owner can
        /// resize its content.
        /// </summary>
        void SetExpanded(bool open) {
            _expandToggleArrow.RotateArrowIcon(open);
            //refreshing the toggle will fix the rendering offset
            _hierarchyParenttToggle.graphic.gameObject.SetActive(false);
            _hierarchyParenttToggle.graphic.gameObject.SetActive(true);

            _hierarchychildrenContainer.gameObject.SetActive(open);
            hierarchyLayoutUpdated?.Invoke();
        }

        public string GetListItemHeader() {
            return _hierarchyParentlabel.text;
        }

        /// <summary>
        /// Null when the group has no children.
        /// </summary>
        public AttributeItemButton GetFirstAttributeItem() => AttributesButtonList.FirstOrDefault()?.GetComponent<AttributeItemButton>();

        /// <summary>
        /// Marks only the button equal to the static _selectedButton, so a click in another group
        /// deselects every button here.
        /// </summary>
        public void RefreshButtonIndicator() {
            foreach (var attributeButton in AttributesButtonList)
                attributeButton.GetComponent<AttributeItemButton>().SetSelected(attributeButton == _selectedButton);
        }

        /// <summary>
        /// Removes click listeners and destroys each Button component, then empties the list.
        /// </summary>
        private void OnDestroy() {
            foreach (var attributeButton in AttributesButtonList) {
                attributeButton.onClick.RemoveAllListeners();
                Destroy(attributeButton);
            }
            AttributesButtonList.Clear();
        }

        
    }
}
