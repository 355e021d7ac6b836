using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// The block of the docked layout that panels leave free, where the map shows through. It only
    /// catches the pointer while a panel is dragged, so a panel can be docked on its edges; the
    /// rest of the time the map under it has the input.
    /// </summary>
    public class UiEmptySpace : UiBlock
    {
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Empty;

        /// <summary>
        /// Takes its place in the docked panels root when it is not in the dock yet, filling it.
        /// </summary>
        public UiEmptySpace Init()
        {
            if (!IsDocked)
            {
                SetParent(DockRoot.RectTr);
                Stretch();
            }

            InitUiBlock();
            Image.color = Color.clear;
            SetRaycastTarget(false);
            UiPanel.DraggedPanel.OnChanged += panel => SetRaycastTarget(panel != null);
            return this;
        }
    }
}
