/*
 * Hosts a main content area and a side panel. It opens or closes the panel by animating the
 * panel's width and shifts the main container's left edge by the same amount.
 */
using DG.Tweening;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views
{
    public class ViewUiBase : MonoBehaviour
    {
        [SerializeField] protected RectTransform _mainContainer;
        [SerializeField] protected RectTransform _widgetsContainer; 
        [SerializeField] protected SidePanelBase _sidePanel;

        public bool SidePanelVisible { get; private set; }

        protected void ToggleSidePanelVisible()
        {
            SetSidePanelVisible(!SidePanelVisible);
        }

        public void SetSidePanelVisible(bool visible)
        {
            // Stored before the 0.2 s tween starts, so a toggle during the animation flips from
            // the new target and not from the width on screen.
            SidePanelVisible = visible;
            _sidePanel.SetVisibleVisuals(visible);
            DOTween.To(
                () => _sidePanel.RectTr.sizeDelta.x,
                x =>
                {
                    _sidePanel.RectTr.sizeDelta = Vector2.right * x;
                    // Uses the same x as the panel width, so content starts where the panel ends;
                    // offsetMin.y is set to 0.
                    _mainContainer.offsetMin = Vector2.right * x;
                },
                visible ? _sidePanel.OpenWidth : 0,
                .2f);
        }
    }
}
