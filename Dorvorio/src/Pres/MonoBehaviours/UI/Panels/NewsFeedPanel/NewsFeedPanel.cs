using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.NewsFeedPanel
{
    /// <summary>
    /// The news feed window. No news feed source is part of this program, so it tells the user
    /// that there is no news.
    /// </summary>
    public class NewsFeedPanel : UiPanel
    {
        private TMP_Text _message;

        protected override string InitialPanelName => "News feed";
        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Section;

        public override UiPanel InitPanel()
        {
            var content = UiSetupProvider.NewVerticalLayout("NewsFeed", null, null, new LayoutSettings(new RectOffset(8, 8, 8, 8)));
            _message = UiSetupProvider.NewTextObjectTMP("Message", content);
            _message.text = "No news available.";
            InitUiPanel(content);
            OnSetTheme += SetTheme;
            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        private void SetTheme(IUiStyle style) => _message.StyleText();
    }
}
