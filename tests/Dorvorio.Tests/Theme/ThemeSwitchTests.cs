using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Theme;
using Dorvorio.Startup;
using Dorvorio.Tests.TestSupport;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Theme
{
    /// <summary>
    /// Switching between the scene's dark and light theme in the started program.
    /// </summary>
    [Collection("FrameLoop")]
    public class ThemeSwitchTests
    {
        [Fact]
        public void ActivatingTheLightThemeRecoloursTheOpenUi()
        {
            _ = MainScene.Started;
            var taskbar = UiManager.Instance.Canvases.MainCanvas.MainTaskbar;
            var label = taskbar.MenuBar.GetMenuButton("Windows").GetComponentInChildren<TMP_Text>();
            var light = Object.FindObjectOfType<MainSceneInit>().Themes[1];
            Assert.NotEqual(light.UiMainFontColor, label.color);

            // As the taskbar's theme toggle does (the scene fill leaves that prefab outside the scene).
            ApplicationSettings.ActivateTheme(new ThemeFromScriptableObject(light, 1));

            Assert.Equal(1, ApplicationSettings.Theme.Index);
            Assert.Equal(light.UiMainFontColor, label.color);
            Assert.Equal(light.IconColor, taskbar.ProfileButton.colors.normalColor);
            Assert.Equal(light.UiDark, taskbar.MainTaskbarBg.color);
        }
    }
}
