/*
 * Holds the right side panel's controls and the top and base reservoir depths that set the charts'
 * threshold lines. The end-edit handlers parse an entered depth into a non-positive number, write
 * it back into the field, and push both stored depths to every live chart through
 * UpdateThresholdLines. AdjustSidePanel collapses and expands the panel the same way the left
 * panel does, and SetTheme applies the style to every control.
 */
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel
{
    public class GraphPanelRightSidePanel : MonoBehaviour
    {
        /// <summary>
        /// NaN means no depth has been entered; it reaches the charts as NaN's string form.
        /// </summary>
        private float _topReservoir = float.NaN;
        private float _baseReservoir = float.NaN;

        public ScrollRect RightPanelScrollRect;
        public Button RightSidePanelButton;
        public Image RightPanelBorder;
        public ScrollRect UnitsScrollRect;
        public ScrollRect PropertiesScrollRect;

        
        public WellZoneToggleGroup ToggleGroup;
        public WellZoneToggleGroup ToggleGroup2;

        public TMP_InputField TopReservoirInputField;
        public TMP_InputField BaseReservoirInputField;

        public RadioButtonGroup GridRadioButton;
        public Button[] GridButtons;

        public TMP_Dropdown ZoneCaseDropdown;
        public Toggle ShowUncertaintyToggle;
        public Toggle ShowModeToggle;

        /// <summary>
        /// Child 1 of the button's parent and the group's other children toggle together. The icon
        /// is mirrored with a -1 x scale when the panel is hidden. The width tweens to 134 or 20
        /// over 0.2 seconds, and graphs are resized after the size tween ends.
        /// </summary>
        public void AdjustSidePanel(Button sidePanelButton, bool show, BaseGraphPanel graphPanel)
        {
            var parentObj = sidePanelButton.transform.parent;
            var groupObj = parentObj.parent;

            parentObj.GetChild(1).gameObject.SetActive(show);
            foreach (Transform t in groupObj)
            {
                if(t != parentObj)
                    t.gameObject.SetActive(show);
            }
            
            sidePanelButton.transform.GetChild(0).localScale = new Vector3(show ? 1 : -1, 1f, 1f);
            
            var layoutElement = groupObj.GetComponent<LayoutElement>();
            var width = show ? 134 : 20;
            parentObj.RectTr().DOSizeDelta(Vector2.right * width, .2f).OnComplete(() => { graphPanel.AdjustGraphsSize(false); });
            DOTween.To(() => layoutElement.minWidth, x => layoutElement.minWidth = x, width, 0.2f);
            DOTween.To(() => layoutElement.preferredWidth, x => layoutElement.preferredWidth = x, width, 0.2f);
        }

        public void OnTopReservoirInputFieldEndEdit(string text, List<ChartComponent> graphList)
        {
            // Empty or null text clears the depth to NaN.
            if (string.IsNullOrEmpty(text))
                _topReservoir = float.NaN;
            else
            {
                // A failed parse leaves result at 0, so unparsable text becomes depth 0. Positive
                // values are negated, so "1500" becomes -1500, and the field is rewritten to show
                // it. Parsing and formatting use the current culture.
                float.TryParse(text, out float result);
                _topReservoir = result;
                if (_topReservoir > 0)
                {
                    _topReservoir = -_topReservoir;
                }
                TopReservoirInputField.text = _topReservoir.ToString();
            }

            UpdateThresholdLines(graphList);
        }


        public void OnBaseReservoirInputFieldEndEdit(string text, List<ChartComponent> graphList)
        {
            if (string.IsNullOrEmpty(text))
                _baseReservoir = float.NaN;
            else
            {
                // Same rules as the top depth: empty text clears to NaN, a failed parse gives 0,
                // and positive input is negated.
                float.TryParse(text, out float result);
                _baseReservoir = result;
                if (_baseReservoir > 0)
                {
                    _baseReservoir = -_baseReservoir;
                }
                BaseReservoirInputField.text = _baseReservoir.ToString();
            }

            UpdateThresholdLines(graphList);
        }

        public void UpdateThresholdLines(List<ChartComponent> graphList)
        {
            foreach (var graph in graphList)
            {
                // Unity's bool check is false for destroyed charts, so they are skipped; slot 0
                // gets the top depth and slot 1 the base depth.
                if(graph)
                {
                    graph.SetReservoirInputFieldEndEdit(_topReservoir.ToString(), 0);
                    graph.SetReservoirInputFieldEndEdit(_baseReservoir.ToString(), 1);
                }
            }
        }

        public void SetTheme(IUiStyle style)
        {
            RightPanelScrollRect.StyleScrollRect(style);
            // Moves the vertical scrollbar 6 units to the right after styling.
            RightPanelScrollRect.verticalScrollbar.RectTr().anchoredPosition = new Vector2(6, 0);
            GridRadioButton.SetTheme(style);
            
            ZoneCaseDropdown.StyleDropdown(style);
            
            // Writes the labels straight into the fields' text components before the fields are
            // styled.
            TopReservoirInputField.textComponent.text = "Top reservoir";
            BaseReservoirInputField.textComponent.text = "Base reservoir";
            TopReservoirInputField.StyleInputField(style);
            BaseReservoirInputField.StyleInputField(style);
            
            ToggleGroup.SetTheme(style);
            ToggleGroup2.SetTheme(style);
            UnitsScrollRect.StyleScrollRect(style);
            PropertiesScrollRect.StyleScrollRect(style);
            
            RightSidePanelButton.StyleButton(style);
            RightPanelBorder.color = style.IconColor;
            
            ShowUncertaintyToggle.StyleToggle(style);
            ShowModeToggle.StyleToggle(style);
            
            ShowUncertaintyToggle.GetComponentInChildren<TMP_Text>().StyleText(TextType.Menu);
            ShowModeToggle.GetComponentInChildren<TMP_Text>().StyleText(TextType.Menu);
        }
    }
}
