/*
 * Turns on the map's ruler frame through Edit > Preferences > Mapbox and picks a label format,
 * then checks the frame's edge labels at two map positions. Each label is parsed back into signed
 * degrees. Then the test switches to the well view and back to check that the frame hides and
 * returns, and finally turns the frame off.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Components.RulerFrame;
using Dorvorio.Tests.TestSupport;
using Mapbox.Utils;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The map's ruler frame in the started program, switched on in Edit > Preferences > Mapbox: its
    /// left and right edges label the latitudes, its top and bottom edges the longitudes, of what
    /// the map shows.
    /// </summary>
    [Collection("FrameLoop")]
    public class MapRulerFrameTests
    {
        private const string Mapbox = "MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_PreferencesModal(Clone)/_mapbox/";
        private const string Frame = "MainCanvasPrefab(Clone)/_mapRulerFrame/";

        [Fact]
        public void TheEdgesLabelTheLatitudesAndLongitudesTheMapShowsInTheChosenFormat()
        {
            _ = MainScene.Started;
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Edit/_clickHandler"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Preferences/_buttonRow/_button"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_PreferencesModal(Clone)/_categoryButtonContainer/_mapbox"));
            Commands.Click(Commands.Find(Mapbox + "_displayRulerFrameToggleRow/_displayRulerFrameToggle"));
            // Option 2 of the formatting dropdown gives labels that match the
            // degrees-minutes-seconds pattern in Degrees.
            Commands.Select(Commands.Find(Mapbox + "_rulerFrameFormattingDropdown/_dropdownTmpRow/_dropdownTmp"), 2);
            UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();

            // One position in the north and east and one in the south and west, so both hemisphere
            // letters and the sign flip get tested.
            AssertLabelsSpan(60.5, 5.2);
            AssertLabelsSpan(-33.9, -18.4);

            // Views > Well view hides the frame; Views > Map view brings the user's frame back.
            var cameras = CameraManager.Instance;
            foreach (var (row, view, frameOn) in new[] { ("Well view", ViewType.Wellbore, false), ("Map view", ViewType.Map, true) })
            {
                Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Views/_clickHandler"));
                Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/" + row + "/_buttonRow/_button"));
                // Waits until the view has switched and its camera transition has finished before
                // reading the frame state.
                Assert.True(FrameLoop.RunUntil(() => cameras.CurrentViewType == view && !cameras.InCameraSwitchTransition, 500));
                Assert.Equal(frameOn, UiManager.Instance.Canvases.MainCanvas.MapRulerFrameOn);
            }

            UiManager.Instance.Canvases.MainCanvas.SetRulerFrameVisible(false);
            // Once the frame is off, no edge label objects remain in the scene.
            Assert.Empty(Object.FindObjectsOfType<MapRulerSectionText>());
        }

        /// <summary>The map moved to the point: each edge's labels, in degrees, minutes and seconds, span it.</summary>
        private static void AssertLabelsSpan(double latitude, double longitude)
        {
            var map = CameraManager.Instance.MapCamera;
            // Vector2d takes latitude first, then longitude.
            map.RepositionCameraInstantly(MapManager.Instance.GeoToWorldPosition(new Vector2d(latitude, longitude)));
            map.Zoom(7 - map.CameraZoom);
            FrameLoop.Run(5);
            foreach (var (edge, sides) in new[] { ("_left", "NS"), ("_right", "NS"), ("_top", "EW"), ("_bottom", "EW") })
            {
                var values = Commands.Find(Frame + edge).GetComponentsInChildren<TMP_Text>().Select(t => Degrees(t.text, sides)).ToList();
                var centre = sides == "NS" ? latitude : longitude;
                // Each edge needs at least three labels, and the point's own latitude or longitude
                // must fall strictly between the smallest and the largest.
                Assert.True(values.Count > 2 && values.Min() < centre && centre < values.Max(), $"{edge}: {string.Join(", ", values)} around {centre}");
            }
        }

        private static double Degrees(string label, string sides)
        {
            // The pattern is whole degrees, minutes, seconds with an optional fraction, then one
            // of the edge's two letters; any other label fails the assertion below.
            var m = Regex.Match(label, "^(\\d+)° (\\d+)' (\\d+(?:\\.\\d+)?)\" ([" + sides + "])$");
            Assert.True(m.Success, label);
            // Only the seconds can hold a decimal point, so only they are parsed with the
            // invariant culture. For example, 33° 54' 0" S gives 33 + 54/60 = 33.9, and the S
            // below makes it −33.9.
            var value = double.Parse(m.Groups[1].Value) + double.Parse(m.Groups[2].Value) / 60 + double.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture) / 3600;
            return m.Groups[4].Value == "S" || m.Groups[4].Value == "W" ? -value : value;
        }
    }
}
