/*
 * Builds the appearance preferences panel. It creates one button for each theme held by
 * MainSceneInit and paints each button in that theme's own colors and sprite, so the button
 * previews the theme; clicking it activates the theme through ApplicationSettings. It also binds a
 * font size slider to the main canvas size. Init adds listeners, and SetTheme only restyles the
 * slider and its label.
 */
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences.Categories
{
    public class AppearencePrefCat : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _themesContainer;
        [SerializeField]
        private Button _themeButtonPrefab;
        [SerializeField]
        private TextMeshProUGUI _fontSizeSliderLabel;
        [SerializeField]
        private Slider _fontSizeSlider;
        public RectTransform RectTransform => GetComponent<RectTransform>();

        public void Init()
        {
            MainSceneInit mainSceneInit = FindObjectOfType<MainSceneInit>();

            for (int themeIndex = 0; themeIndex < mainSceneInit.Themes.Length; themeIndex++)
            {
                // This copy is needed because a for loop shares one variable across iterations, so
                // each click lambda must capture its own index.
                int sceneIndex = themeIndex;
                var button = Instantiate(_themeButtonPrefab, _themesContainer);
                // MainSceneInit is looked up again at click time, and a new
                // ThemeFromScriptableObject is built from the captured index.
                button.onClick.AddListener(() => ApplicationSettings.ActivateTheme(new ThemeFromScriptableObject(FindObjectOfType<MainSceneInit>().Themes[sceneIndex], sceneIndex)));

                ScriptableTheme theme = mainSceneInit.Themes[themeIndex];
                IUiStyle style = new ThemeFromScriptableObject(theme, sceneIndex).UiStyle;
                button.SetSelectableColorsCustom(style.UiDark, style.UiActivePrimary, style.UiActiveSecondary);

                RectTransform buttonTr = button.RectTr();
                buttonTr.GetComponent<Image>()                                    .sprite = style.UiElements.ButtonFill;
                // The prefab must have a TextMeshProUGUI label at child 0 and an Image accent at
                // child 1, otherwise these lookups fail.
                buttonTr.GetChild(0).GetComponent<TextMeshProUGUI>()              .text = theme.name;
                buttonTr.GetChild(0).GetComponent<TextMeshProUGUI>()              .color = style.UiMainFontColor;
                buttonTr.GetChild(1).GetComponent<Image>()                .color = style.UiActivePrimary;
            }

            float FontSize = ApplicationSettings.UserPreferences.FontSize;
            // A stored size of 0 or below is raised to 1. The listener is added afterwards, so
            // this first assignment does not call SetCanvasSize.
            _fontSizeSlider.value = Mathf.Max(FontSize, 1);
            _fontSizeSlider.onValueChanged.AddListener(AppManagers.UiManager.Instance.Canvases.MainCanvas.SetCanvasSize);
        }

        public void SetTheme(IUiStyle style)
        {
            _fontSizeSliderLabel.StyleTextKeepSize();
            _fontSizeSlider.StyleSlider(style);
        }
    }
}
