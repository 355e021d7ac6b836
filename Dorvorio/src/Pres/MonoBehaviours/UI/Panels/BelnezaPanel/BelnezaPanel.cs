using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.BelnezaPanel
{
    /// <summary>
    /// The stratigraphy filter panel ("Strat filter") for BELNEZA well data. It stays alive when
    /// closed.
    /// </summary>
    public class BelnezaPanel : UiPanel
    {
        public const string PanelName = "Strat filter";

        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Section;
        protected override string InitialPanelName => PanelName;
        public override bool DestroyOnClose => false;

        public override UiPanel InitPanel()
        {
            var content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            InitUiPanel(content);
            return this;
        }

        /// <summary>
        /// The stratigraphy of one wellbore between two depths, with the level shown as bars and
        /// which zone of the stack is kept.
        /// </summary>
        public class stratigraphyWellbore
        {
            public enum Visualization
            {
                _Group,
                _Formation,
                _System,
                _Serie,
                _Stage,
                _2ndOrder,
                _3rdOrder,
                _4thOrder
            }

            /// <summary>
            /// upper keeps only the top unit of the stack, lower only the bottom one.
            /// </summary>
            public enum VisualizationZones
            {
                allZones,
                upper,
                lower
            }

            public float TopDepth;
            public float BaseDepth;
            public Visualization Display;
            public VisualizationZones DisplayFilterRange;

            public LithoStratigraphies lithoStratigraphy = new LithoStratigraphies();
            public ChronoStratigraphies chronoStratigraphy = new ChronoStratigraphies();
            public SequenceStratigraphies sequenceStratigraphy = new SequenceStratigraphies();
        }
    }
}
