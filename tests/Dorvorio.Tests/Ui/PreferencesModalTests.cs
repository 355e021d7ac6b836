using System.Text;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.ApplicationSettings;
using Dorvorio.Player;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Startup;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// Edit > Preferences in the started program: a choice is stored in the user's preference file
    /// and comes back when the preferences are read from it, as at a start.
    /// </summary>
    [Collection("FrameLoop")]
    public class PreferencesModalTests
    {
        private const string Modal = "MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_PreferencesModal(Clone)/";

        [Fact]
        public void TheRulerFrameFormatIsStoredAndKeptWhenThePreferencesAreReadBack()
        {
            var main = MainScene.Started;
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Edit/_clickHandler"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Preferences/_buttonRow/_button"));
            Commands.Click(Commands.Find(Modal + "_categoryButtonContainer/_mapbox"));
            Commands.Select(Commands.Find(Modal + "_mapbox/_rulerFrameFormattingDropdown/_dropdownTmpRow/_dropdownTmp"), 2);
            string Stored() => (string)JObject.Parse(Encoding.UTF8.GetString(main.Server.Store.GetPreference(MainScene.Email, FileNameConstants.UserSettings) ?? Encoding.UTF8.GetBytes("{}")))
                .SelectToken("$..MapRulerFrameFormatting");
            Assert.True(FrameLoop.RunUntil(() => Stored() == "DMS", 1000));
            UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();

            // As at a start: the user's settings loaded from the backend, the preferences made from them.
            var before = ApplicationSettings.UserPreferences;
            ((UserSettings)ApplicationSettings.UserSettings).LoadFromCloud();
            Assert.True(FrameLoop.RunUntil(() => ApplicationSettings.UserPreferences != before, 500));
            Assert.Equal(CoordinateFormatting.DMS, ApplicationSettings.UserPreferences.MapRulerFrameFormatting);
        }
    }
}
