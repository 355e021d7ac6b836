/*
 * Collapses or expands the left side panel and applies the theme to its controls. AdjustSidePanel
 * shows or hides the panel contents, flips the button icon, and tweens the panel to 134 or 20
 * units wide over 0.2 seconds. The graph panel resizes its graphs once the size tween finishes.
 */
using DG.Tweening;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.GraphPanel
{
    public class GraphPanelLeftSidePanel : MonoBehaviour
    {
        public GameObject SelectionSidePanel;

        public Button LeftSidePanelButton;
        public Image LeftPanelBorder;
        public ScrollRect WellboresScrollRect;
        public WellZoneToggleGroup MapobjectsToggleGroup;
        public Button SetSelectionButton;
        public Button AddSelectionButton;
        /// <summary>
        /// The button's parent is the header and its grandparent the group. Child 1 of the header
        /// and every other child of the group are shown or hidden together. A -1 x scale mirrors
        /// the icon when the panel is collapsed. Graph sizes are recomputed only after the
        /// sizeDelta tween completes, so they use the final width.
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

        public void SetTheme(IUiStyle style)
        {
            LeftSidePanelButton.StyleButton(style);
            LeftPanelBorder.color = style.IconColor;
            SetSelectionButton.StyleButton(style);
            AddSelectionButton.StyleButton(style);
            WellboresScrollRect.StyleScrollRect(style);
            MapobjectsToggleGroup.SetTheme(style);
        }
    }
}
