/*
 * Holds the scene references of the data table panel and recolours them from one IUiStyle when
 * SetTheme is called. The references are the table view, the data type and row dropdowns, the add,
 * delete and export buttons, the error texts, the response counter and the loading bar.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables.PanelComponents.SearchableList;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel
{

    public class DataTablePanelContent : MonoBehaviour
    {
        public RectTransform AttributeTableContainer;
        public MapObjectTableView TableView;
        public Button DataTypeButton;
        public Button ExportButton;
        public List<Button> DataTypeButtons;
        public RectTransform DataTypeButtonContainer;
        public Image TabsBorder;
        
        [Header("Row SearchableDropdown")]
        public SearchableDropdown RowSearchInputField;
        public Button AddNewRow;

        [Header("DataType InputField")]
        public SearchableDropdown DataTypeSearchInputField;
        public Button addNewDataType;
        public Button deleteRowButton;

        public TMP_Text dataSourceErrorText;
        public TMP_Text datatypeErrorText;
        public TMP_Text responseCounter;
        
        public UIManagerProgressBarLoop loadingBar;


        public void SetTheme(IUiStyle style)
        {
            ComponentStyling.StyleButton(ExportButton, style, SelectableStyle.Standard);
            ComponentStyling.StyleProgressBarSubtile(loadingBar,style);
            // Each data type tab button uses its third child's Image as the element to recolour,
            // so every button in DataTypeButtons needs at least three children or GetChild(2)
            // throws.
            foreach (var b in DataTypeButtons)
            {
                ComponentStyling.SetSelectableColors(b, SelectableStyle.Standard,
                    b.transform.GetChild(2).GetComponent<Image>());
            }

            // The strip under the tabs uses the active primary colour rather than a font or
            // background colour.
            TabsBorder.color = style.UiActivePrimary;
            
            DataTypeSearchInputField.SetTheme(style, DropdownStyle.Regular);
            ComponentStyling.StyleText(dataSourceErrorText, TextType.Regular, style.UiMainFontColor);
            ComponentStyling.StyleText(datatypeErrorText, TextType.Regular, style.UiMainFontColor);
            
            
            // The add buttons are icon buttons: their image is tinted with the main font colour
            // and gets Icon selectable colours, unlike the Standard style used for the export and
            // delete buttons.
            addNewDataType.image.color = style.UiMainFontColor;
            ComponentStyling.SetSelectableColors(addNewDataType, SelectableStyle.Icon);
            
            AddNewRow.image.color = style.UiMainFontColor;
            ComponentStyling.SetSelectableColors(AddNewRow, SelectableStyle.Icon);
            
            ComponentStyling.StyleText(responseCounter, TextType.Regular, style.UiMainFontColor);
            
            RowSearchInputField.SetTheme(style, DropdownStyle.Regular);
            ComponentStyling.SetSelectableColors(deleteRowButton, SelectableStyle.Standard);

        }

    }
}
