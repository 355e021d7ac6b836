/*
 * Holds the inspector-assigned widgets of the advanced filter modal (dropdowns, filter row area,
 * attribute search, create and edit controls, and status messages) and restyles them from one
 * IUiStyle. SetTheme styles the labeled inputs, buttons, scroll rects and search field first, then
 * every filter row currently under the filter content. Last, it replaces the three message colors
 * with colors taken from the style, so inspector values for them hold only until the first call.
 */
using System;
using DG.Tweening;
using Dorvorio.Pres;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared;
using Dorvorio.Shared.Models;
using Dorvorio.Shared.Models.Internal.Filters;
using Dorvorio.Startup;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    public class AdvancedFilterModalContent : MonoBehaviour
    {
        [Header("Filter initialization")] public LabeledElement _dataTypeDropdown;
        public LabeledElement _contentTypeDropdown;

        [Header("Custom Filter Parameters")] public LabeledElement _attributeTypeDropdown;
        public Button _addAttributeButton;
        public Button _restartButton;
        public RectTransform _filterContainer;
        public Transform _filterContent;
        public ScrollRect _filterContentScrollRect;
        
        [Header("Attribute Selector")]
        public TMP_InputField SearchInputField;
        public Button ClearButton;
        public ScrollRect AttributeItemScrollRect;
        public AttributeGroupPrefab AttributeGroupItem;

        [Header("Create Filter Parameters")] public TMP_Text _filterValidationText;
        public LabeledElement _nameInput;
        public LabeledElement _filterDescriptionInput;
        public Button _createButton;
        public TMP_Text _createButtonLabel;
        public Image _createButtonIcon;

        [Header("Edit Filter Parameters")] public Button _EditButton;
        public TMP_Text _EditButtonLabel;
        public Image _EditButtonIcon;
        public CanvasGroup _filterCanvasGroup;

        public FilterRowInitializer FilterParameterPrefab;
        public Image LoadingIndicator;
        public TMP_Text ErrorMessage;
        public Color MessageColorIdle;
        public Color MessageColorSuccess;
        public Color MessageColorWarning;

        public void SetTheme(IUiStyle style)
        {
            _dataTypeDropdown.SetTheme(style);
            _attributeTypeDropdown.SetTheme(style);
            _nameInput.SetTheme(style);
            _filterDescriptionInput.SetTheme(style);

            _filterValidationText.StyleText();
            // The loading indicator uses the style's icon color at 75% opacity.
            LoadingIndicator.color = style.IconColor.Alpha(0.75f);
            
            _addAttributeButton.StyleButton(style);
            _createButton.StyleButton(style);
            _EditButton.StyleButton(style);
            _restartButton.StyleButton(style);
            _filterContentScrollRect.StyleScrollRect(style);
            
            ErrorMessage.StyleText();
            SearchInputField.StyleInputField(style);
            // Every direct child of _filterContent must carry a FilterRowInitializer, or
            // GetComponent returns null and the SetTheme call throws.
            foreach (Transform instance in _filterContent)
            {
                instance.gameObject.GetComponent<FilterRowInitializer>().SetTheme(style);
            }
            AttributeItemScrollRect.StyleScrollRect(style);
            // The attribute list's own background Image takes the style's light UI color.
            AttributeItemScrollRect.GetComponent<Image>().color = style.UiLight;
            // These public color fields are overwritten on every theme change, so colors set in
            // the inspector are lost after the first call.
            MessageColorIdle = style.UiMainFontColor;
            MessageColorSuccess = style.UiGreen;
            MessageColorWarning = style.UiOrange;
        }
    }
}
