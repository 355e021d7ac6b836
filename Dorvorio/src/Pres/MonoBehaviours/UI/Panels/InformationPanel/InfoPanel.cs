using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel
{
    /// <summary>
    /// A floating panel with the information and attachments of one map object. Each map object
    /// has at most one open info panel; opening it again brings that panel to the front.
    /// </summary>
    public class InfoPanel : UiPanel
    {
        private InfoPanelContent _content;

        public MapObject MapObject { get; private set; }

        protected override string InitialPanelName => MapObject?.Name ?? "Info";
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Section;
        protected override Vector2 PreferredSize => new Vector2(320, 420);
        public override IMenuRow[] Options => MapObject?.Options;

        /// <summary>
        /// Opens the object's info panel; moveCamera also moves the view to the object.
        /// </summary>
        public static InfoPanel OpenInfoPanel(MapObject mapObject, bool moveCamera = true)
        {
            var panel = Instances.OfType<InfoPanel>().FirstOrDefault(p => p && p.IsOpen && p.MapObject == mapObject)
                        ?? new GameObject("InfoPanel").AddComponent<InfoPanel>().InitInfoPanel(mapObject);
            panel.SetForcedOpen(true);
            panel.SetFocused();
            if (moveCamera) CameraManager.Instance.FocusMapObject(mapObject);
            return panel;
        }

        /// <summary>
        /// Opens a panel for a view that belongs to no map object (a custom pin's info).
        /// </summary>
        public static InfoPanel OpenInfoPanel(IInfoPanelView view)
        {
            var panel = new GameObject("InfoPanel").AddComponent<InfoPanel>().InitInfoPanel(view);
            panel.SetForcedOpen(true);
            panel.SetFocused();
            return panel;
        }

        private InfoPanel InitInfoPanel(IInfoPanelView view)
        {
            _content = Instantiate(UiManager.Instance.UiContainer.Panels.InfoPanelContentPrefab);
            InitUiPanel(_content.RectTr());
            PanelName.Value = view.Name;
            _content.Init(view);
            OnSetTheme += _content.SetTheme;
            _content.SetTheme(ApplicationSettings.Theme.UiStyle);
            OnClose += _content.Clear;
            return this;
        }

        private InfoPanel InitInfoPanel(MapObject mapObject)
        {
            MapObject = mapObject;
            _content = Instantiate(UiManager.Instance.UiContainer.Panels.InfoPanelContentPrefab);
            InitUiPanel(_content.RectTr());
            PanelName.Value = mapObject.Name;
            _content.Init(mapObject);
            OnSetTheme += _content.SetTheme;
            _content.SetTheme(ApplicationSettings.Theme.UiStyle);
            OnClose += _content.Clear;
            mapObject.GetInfoPanelView(view =>
            {
                if (_content) _content.SetView(view);
            }, () =>
            {
                if (_content) _content.SetFailed();
            });
            return this;
        }
    }
}
