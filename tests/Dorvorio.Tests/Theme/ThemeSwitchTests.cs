using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using Dorvorio.Tests.TestSupport;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dorvorio.Tests.Theme
{
    /// <summary>
    /// Switching between the scene's dark and light theme in the started program, and the taskbar's switch.
    /// </summary>
    [Collection("FrameLoop")]
    public class ThemeSwitchTests
    {
        [Fact]
        public void ActivatingTheLightThemeRecoloursTheOpenUiAndTheSwitchShowsItAtAStart()
        {
            _ = MainScene.Started;
            var taskbar = UiManager.Instance.Canvases.MainCanvas.MainTaskbar;
            var label = taskbar.MenuBar.GetMenuButton("Windows").GetComponentInChildren<TMP_Text>();
            var light = Object.FindObjectOfType<MainSceneInit>().Themes[1];
            Assert.NotEqual(light.UiMainFontColor, label.color);

            // As the start does with a stored light theme.
            ApplicationSettings.ActivateTheme(new ThemeFromScriptableObject(light, 1));

            Assert.Equal(1, ApplicationSettings.Theme.Index);
            Assert.Equal(light.UiMainFontColor, label.color);
            Assert.Equal(light.IconColor, taskbar.ProfileButton.colors.normalColor);
            Assert.Equal(light.UiDark, taskbar.MainTaskbarBg.color);

            // The taskbar's theme switch, set up as the taskbar does at a start, shows light; one click gives dark.
            Object.FindObjectOfType<ThemeTogglePrefab>().Init();
            var toggle = Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/_switchThemePrefab/_switchThemeButtonRow/_switchThemeButton");
            Assert.False(toggle.GetComponent<Toggle>().isOn);
            Commands.Click(toggle);
            UnityEngine.EventSystems.EventSystem.current.hoveredGameObject = null;
            Assert.Equal(0, ApplicationSettings.Theme.Index);
        }
    }
}
