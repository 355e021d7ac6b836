using Dorvorio.Pres.MonoBehaviours.UI.Components.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    /// <summary>
    /// "Load data": the data sources and layers to load, create, share and delete. It opens at
    /// startup unless the user ticked that it should not.
    /// </summary>
    public class LayersModal : ModalBase
    {
        [SerializeField] private LayersLayout _layersLayout;
        [SerializeField] private Toggle _hideOnStartupToggle;
        [SerializeField] private TMP_Text _hideOnStartupLabel;

        public override string ModalHeader => "Load data";
        public override Vector2 ModalSize { get; } = new Vector2(700, 600);
        public override bool AllowFullscreenStretch => true;

        public override void Init()
        {
            _hideOnStartupLabel.text = "Don't show on startup";
            // Missing preferences count as not hidden, as at startup.
            _hideOnStartupToggle.SetIsOnWithoutNotify(ApplicationSettings.UserPreferences?.HideDataSourcesOnStartup == true);
            _hideOnStartupToggle.onValueChanged.AddListener(hide =>
            {
                if (ApplicationSettings.UserPreferences != null) ApplicationSettings.UserPreferences.HideDataSourcesOnStartup = hide;
            });
            _layersLayout.SetSelectionType(SelectionType.None);
            _layersLayout.Init(new LayersLayout.Settings { ShowCreateDrawers = true });
        }

        public override void SetTheme(IUiStyle style)
        {
            _hideOnStartupLabel.StyleText(TextType.SmallLabel);
            _hideOnStartupToggle.SetSelectableColors(SelectableStyle.Standard);
            _layersLayout.SetTheme(style);
        }
    }
}
