/*
 * Builds a floating panel that opens one info panel per map object and lays them out in a
 * horizontal row, stretching each one to fill the space. Create constructs the game object, runs
 * InitComparePanel, then forces the panel open and focuses it. InitComparePanel sets up the layout
 * and the panel base before the info panels are parented into it, and sizes the panel only once
 * all of them are added. Closing the panel closes every inner info panel still open.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    /// <summary>
    /// A floating panel holding the info panels of several map objects side by side, in the order
    /// given. The info panels inside it show no free-moving frame of their own and close with it.
    /// </summary>
    public class ComparePanel : UiPanel
    {
        private readonly List<InfoPanel> _infoPanels = new List<InfoPanel>();

        protected override string InitialPanelName => "Compare Info Panels";
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Section;
        /// <summary>
        /// Width grows by 320 per info panel with a floor of one: three objects give 960 by 420,
        /// and none gives 320 by 420.
        /// </summary>
        protected override Vector2 PreferredSize => new Vector2(320 * Mathf.Max(1, _infoPanels.Count), 420);

        public static ComparePanel Create(MapObject[] mapObjects)
        {
            var panel = new GameObject("ComparePanel").AddComponent<ComparePanel>().InitComparePanel(mapObjects);
            panel.SetForcedOpen(true);
            panel.SetFocused();
            return panel;
        }

        private ComparePanel InitComparePanel(MapObject[] mapObjects)
        {
            var content = UiSetupProvider.NewRectTransformObject("Compare", null, typeof(HorizontalLayoutGroup));
            var layout = content.GetComponent<HorizontalLayoutGroup>();
            layout.spacing = 4;
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childForceExpandWidth = true;
            layout.childForceExpandHeight = true;
            InitUiPanel(content);
            // The title lists the objects' names in the given order, separated by commas.
            PanelName.Value = string.Join(", ", mapObjects.Select(m => m.Name.Value));

            foreach (var mapObject in mapObjects)
            {
                var infoPanel = InfoPanel.OpenInfoPanel(mapObject, false);
                infoPanel.SetParent(content);
                _infoPanels.Add(infoPanel);
            }

            SetPreferredSize();
            OnClose += () =>
            {
                // Destroyed or already closed info panels are skipped.
                foreach (var infoPanel in _infoPanels.Where(p => p && p.IsOpen)) infoPanel.Close();
            };
            return this;
        }
    }
}
