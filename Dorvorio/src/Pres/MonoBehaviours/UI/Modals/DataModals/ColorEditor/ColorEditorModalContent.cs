/*
 * Holds the scene references for the color editor modal (side menu, color grids, mapping toggles,
 * containers, footer, popups and loading bar) as fields for other code to drive. Its one method,
 * SetTheme, passes an IUiStyle to each child layout, popup and hierarchy view that has its own
 * SetTheme. It styles the remaining texts, buttons, scroll rects and input fields directly through
 * the style extension helpers. It keeps no state beyond the serialized references, so SetTheme can
 * be called again whenever the theme changes.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorRgbCrud;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.ColorScheme;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor.HierarchyView;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    public class ColorEditorModalContent : MonoBehaviour
    {
        [Header("Side menu")]
        public OptionsLayout _sideMenuOptionsLayout;

        public ScrollRect _colorLibraryMenuScrollRect;
        public ScrollRect _mappingLayerMenuScrollRect;

        public Image _sideMenuBg;
        public HierarchyView.HierarchyView _hierarchyView;
        public Button _createColorSectionButton;

        public TMP_InputField _colorLibrarySearchField;
        public Button _colorLibraryClearSearch;
        public Button[] _createRbgColorButtons;

        public Toggle _toggleStackView;

        // Colors grid
        [Header("Colors grid")]
        public TMP_Text _libraryLayoutHeader;

        /// <summary>
        /// SetTheme only tints the background Image on this scroll rect's GameObject; it never
        /// passes this scroll rect to StyleScrollRect.
        /// </summary>
        [SerializeField]
        private ScrollRect _presetColorScrollRect;
        public ColorGridLayout _libraryColorGridLayout;

        /// <summary>
        /// As with the preset scroll rect, SetTheme only recolors its background Image.
        /// </summary>
        [SerializeField]
        private ScrollRect _missingColorScrollRect;
        public ColorGridLayout _presetColorGridLayout;
        public ColorFlexGridLayout _missingColorGridLayout;

        public MappingLayerGridLayout mappingLayerGridLayout;
        public Toggle _missingColorGridToggle;

        [Header("ColorMapping")]
        public Toggle _selectAllPresetItemToggle;
        public Toggle _selectAllMissingItemToggle;

        public TMP_Text _mappingNotificationtext;

        public TMP_InputField _missingColorSearchField;

        [Header("Container")]
        public RectTransform _presetColorContainer;
        public RectTransform _missingColorContainer;
        public RectTransform _colorLibraryContainer;
        public RectTransform _colorMappingContainer;

        [Header("Text")]
        public TMP_Text _presetColorHeader;
        public TMP_Text _missingColorHeader;

        [Header("New Color Section")]
        public TMP_Text _newSectionHeader;
        public RectTransform _newSectionContainer;

        public TMP_InputField _newSectionInputField;
        public Button _CreateNewSectionButton;

        [Header("Stylables")]
        public TMP_Text[] _text;
        /// <summary>
        /// SetTheme styles each entry with StyleScrollRect; the preset and missing scroll rects are
        /// handled separately by tinting their Image.
        /// </summary>
        public ScrollRect[] _scrollRects;

        [Header("Tab buttons")]
        public List<Button> _tabButton;

        // Footer
        [Header("Footer")]
        public RectTransform _footerContainer;
        public Button _createColorMapButton;
        public Button _editColorMapButton;
        public TMP_Text _selectedLegendItemCounter;

        //popup
        [Header("Popup")]
        public CreateRgbPopup createRgbPopup;
        public DataModelColorPicker dataModelColorPickerPopup;

        public EventTrigger createRgbButtonTrigger;
        public EventTrigger createSectionRgbTrigger;
        public EventTrigger selectAllToggleTrigger;


        [SerializeField]
        private Image _tabButtonBorder;

        //Color section option container
        public ColorSectionOptionDrawer ColorSectionOptionDrawerPrefab;
        public GameObject ColorSectionOptionDrawerContainer;

        //Loading Bar
        [Space()]
        public Michsky.UI.ModernUIPack.UIManagerProgressBarLoop LoadingBar;
        public GameObject DisableInteractions;

        public GameObject AttributesValues;
        /// <summary>
        /// Every referenced component is dereferenced without a null check, so an unassigned
        /// reference throws and leaves the rest of the modal unstyled.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _sideMenuOptionsLayout.SetTheme(style);
            _libraryLayoutHeader.StyleText(TextType.Header2);
            _presetColorHeader.StyleText(TextType.Header2);
            _missingColorHeader.StyleText(TextType.Header3);
            _newSectionHeader.StyleText(TextType.Regular);

            _libraryColorGridLayout.SetTheme(style);

            _presetColorGridLayout.SetTheme(style);
            _missingColorGridLayout.SetTheme(style);

            mappingLayerGridLayout.SetTheme(style);

            createRgbPopup.SetTheme(style);

            _hierarchyView.SetTheme(style);

            // Relies on the toggle's hierarchy: the first child of child 0 must carry the
            // checkmark Image and child 1 must hold the TMP label, so reordering the toggle's
            // children breaks these lookups.
            _toggleStackView.transform.GetChild(0).GetChild(0)
                .GetComponent<Image>().sprite = style.UiIcons.CheckboxChecked;
            _toggleStackView.transform.GetChild(1).GetComponent<TMP_Text>().StyleText(TextType.Regular);

            _sideMenuBg.color = style.UiLight;

            _text.StyleText(TextType.Regular);
            _selectedLegendItemCounter.StyleText(TextType.Regular);

            foreach (Button bttn in _createRbgColorButtons)
            {
                bttn.StyleButton(style, button: true);
            }

            foreach (ScrollRect scrollRect in _scrollRects)
            {
                scrollRect.StyleScrollRect(style);
            }

            _presetColorScrollRect.GetComponent<Image>().color = style.UiLight;
            _missingColorScrollRect.GetComponent<Image>().color = style.UiLight;
            _colorLibraryMenuScrollRect.StyleScrollRect(style);

            foreach (Button bttn in _tabButton)
            {
                // Each tab button must have an Image on its first child; that Image gets
                // UiActivePrimary, while the button itself gets the standard button style.
                bttn.StyleButton(style, button: true);
                bttn.transform.GetChild(0).gameObject.GetComponent<Image>().color = style.UiActivePrimary;
            }

            _createColorMapButton.StyleButton(style, button: true);
            _editColorMapButton.StyleButton(style, button: true);

            _tabButtonBorder.color = style.Button;

            dataModelColorPickerPopup.SetTheme(style);

            _createColorSectionButton.StyleButton(style, button: true);

            _colorLibrarySearchField.StyleInputField(style);
            // The clear-search button gets the icon style rather than the filled button style used
            // for the action buttons.
            _colorLibraryClearSearch.StyleButton(style, SelectableStyle.Icon);
            
            _newSectionInputField.StyleInputField(style);
            _CreateNewSectionButton.StyleButton(style, button: true);
            

            LoadingBar.StyleProgressBarMainColor(style);
        }

    }
}
