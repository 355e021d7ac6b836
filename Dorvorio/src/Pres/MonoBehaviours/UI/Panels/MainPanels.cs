/*
 * Keeps one lazily created instance per UiPanel type in a static list, and opens, closes or
 * queries it by generic type. Every lookup goes through TryGetPanel. GetPanel builds a new
 * GameObject with the panel component when none is found, so opening a panel also creates it on
 * first use.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels
{
    public static class MainPanels
    {
        /// <summary>
        /// Entries are only added here and never removed, so panels whose objects were destroyed
        /// stay in the list and are skipped by the null check in TryGetPanel.
        /// </summary>
        static readonly List<UiPanel> Panels = new();

        
        public static bool IsOpen<TUiPanel>() where TUiPanel : UiPanel => TryGetPanel<TUiPanel>(out var panel) && panel.IsOpen;
        public static void SetOpen<TUiPanel>(bool open) where TUiPanel : UiPanel
        {
            // When no panel exists, IsOpen is false, so SetOpen(false) returns here before
            // GetPanel could create one.
            if (IsOpen<TUiPanel>() == open) return;
            if (open) OpenPanel<TUiPanel>();
            else GetPanel<TUiPanel>().Close();
        }
        public static void OpenPanel<TUiPanel>() where TUiPanel : UiPanel
        {
            if (IsOpen<TUiPanel>()) return;
            var panel = GetPanel<TUiPanel>();
            panel.SetFreeMovingParent();
            panel.SetForcedOpen(true);
        }
        
        public static bool TryGetPanel<TUiPanel>(out TUiPanel panel) where TUiPanel : UiPanel
        {
            // Matches the exact runtime type, so a subclass of TUiPanel is not returned; p != null
            // also skips panels whose objects were destroyed.
            panel = Panels.FirstOrDefault(p => p != null && typeof(TUiPanel) == p.GetType()) as TUiPanel;
            return panel != null;
        }
        public static TUiPanel GetPanel<TUiPanel>() where TUiPanel : UiPanel
        {
            if (!TryGetPanel<TUiPanel>(out var panel))
            {
                panel = new GameObject().AddComponent<TUiPanel>().InitPanel() as TUiPanel;
                panel.name = panel.PanelName;
                Panels.Add(panel);
                Panels.TrimExcess();
            }
            return panel;
        }
        public static void TryClosePanel<TUiPanel>() where TUiPanel : UiPanel
        {
            if (TryGetPanel<TUiPanel>(out var panel))
            {
                panel.Close();
            }
        }
    }
}
