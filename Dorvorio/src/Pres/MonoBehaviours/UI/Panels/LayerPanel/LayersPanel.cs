/*
 * Hosts the layers layout in a dockable panel. InitPanel instantiates the layout prefab, hands its
 * RectTransform to the panel, initialises it with default settings and applies the current theme.
 * It also subscribes the layout to later theme changes. The panel's layout setting is read from
 * and saved to the Layers entry of the user preferences.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.LayerPanel
{
    /// <summary>
    /// Dockable panel of the data sources and their layers, with each layer's favourite mark,
    /// loading state and options.
    /// </summary>
    public class LayersPanel : UiPanel
    {
        private LayersLayout _layout;

        protected override string InitialPanelName => "Layers";
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Section;
        public override bool DestroyOnClose => false;
        protected override RectTransform ClosingTarget => UiBlock.MainCanvas.MainTaskbar.MenuBar.GetMenuButton(Taskbars.MenuBar.Windows);
        public override IndividualLayoutSetting SavedIndividualOpenSetting => ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Layers;

        protected override void SaveMainPanelOpenSetting() =>
            ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Layers = GetIndividualLayoutSetting();

        public override UiPanel InitPanel()
        {
            // The layout is instantiated without a parent and handed to InitUiPanel as the panel
            // content.
            _layout = Instantiate(UiManager.Instance.UiContainer.Panels.LayersLayoutPrefab);
            InitUiPanel(_layout.RectTr());
            // A fresh Settings object means the layout starts with default settings.
            _layout.Init(new LayersLayout.Settings());

            // The layout is subscribed for later theme changes and styled now, so the first
            // display already uses the current style.
            OnSetTheme += _layout.SetTheme;
            _layout.SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }
    }
}
