/*
 * Drives the started program's map with simulated mouse and key input, running FrameLoop frames
 * after each change so the program's per-frame input handling sees every press, move and release
 * on its own frame. xUnit builds the DrawnPolygons fixture once and hands the same instance to
 * every test, so the two triangles, and whatever state a test leaves, carry over between tests.
 * That is why tests end by clearing the selection, cancelling a tool, exiting edit mode or calling
 * ShowMap again. The screen coordinates used throughout only hit the triangles under the fixed
 * camera view that ShowMap sets.
 */
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Player;
using Dorvorio.Pres.Input.Tools;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.GeoJson.Visualizers;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.TagsPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView;
using Dorvorio.Startup;
using Dorvorio.Tests.TestSupport;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Tools
{
    /// <summary>
    /// The map's selection and tools in the started program, driven by the pointer and keys on
    /// the Input stand-in: two polygons drawn with the click draw tool, then selected, edited and
    /// captured.
    /// </summary>
    [Collection("FrameLoop")]
    public class MapToolsTests : IClassFixture<MapToolsTests.DrawnPolygons>
    {
        /// <summary>Two triangles drawn side by side with the click draw tool.</summary>
        public sealed class DrawnPolygons
        {
            /// <summary>
            /// Under the ShowMap view its screen corners are (700,400), (900,400) and (800,600). At
            /// y 450 it spans x 725 to 875, so the tests' clicks at (800,450) land inside it.
            /// </summary>
            public readonly MapObject Left;
            /// <summary>
            /// Its screen corners are (1100,400), (1300,400) and (1200,600), which leaves a 200 px
            /// gap after Left's right corner at 900.
            /// </summary>
            public readonly MapObject Right;

            /// <summary>
            /// Runs once for the class. It waits for startup and closes the current modal so it
            /// cannot take the clicks. Then it sets the camera before drawing, because the drawn
            /// geo positions come from screen points under that view.
            /// </summary>
            public DrawnPolygons()
            {
                _ = MainScene.Started;
                UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();
                ShowMap();
                Left = Draw(700);
                Right = Draw(1100);
            }

            /// <summary>
            /// Draws a triangle whose base runs from x to x+200 at y 400, with its apex at (x+100,
            /// 600), and returns the one map object that the drawing added.
            /// </summary>
            internal static MapObject Draw(float x)
            {
                // Taken before drawing so the new polygon can be found afterwards as the only
                // object not in this list.
                var drawn = ToolsManager.Instance.PolygonsLayer.MapObjects.ToList();
                ToolsManager.Instance.ActivateTool(new ClickDrawTool());
                Click(new Vector2(x, 400));
                Click(new Vector2(x + 200, 400));
                // A pause of 0 makes this click and the next one at the same point a double click,
                // which ends the drawing. Single below throws unless exactly one object was added.
                Click(new Vector2(x + 100, 600), 0);
                Click(new Vector2(x + 100, 600));
                // Without cancelling, the draw tool would stay active and the later tests' clicks
                // would draw instead of select.
                ToolsManager.Instance.CancelTool();
                return ToolsManager.Instance.PolygonsLayer.MapObjects.Except(drawn).Single();
            }
        }

        private readonly DrawnPolygons _polygons;

        /// <summary>
        /// xUnit passes in the shared fixture instance, not a new one per test.
        /// </summary>
        public MapToolsTests(DrawnPolygons polygons) => _polygons = polygons;

        /// <summary>
        /// The map camera as the scene sets it up (orthographic, looking down) over the map's
        /// centre, zoomed in to the custom polygons' zoom range.
        /// </summary>
        private static void ShowMap()
        {
            var map = CameraManager.Instance.MapCamera;
            map.Camera.orthographic = true;
            map.Camera.transform.localPosition = Vector3.up * 500;
            map.Camera.transform.localEulerAngles = new Vector3(90, 0, 0);
            // Moves the camera at once, with no animated transition, so the frames run below are
            // enough to settle it.
            map.RepositionCameraInstantly(Vector3.down);
            // Zoom takes a relative step, so subtracting the current zoom lands on 8 from any
            // start; at zoom 5 it steps by 3, at 12 by −4.
            map.Zoom(8 - map.CameraZoom);
            FrameLoop.Run(2);
        }

        /// <summary>Press and release at one point; the pause after it keeps the next click from making a double click.</summary>
        private static void Click(Vector2 position, int pause = 20) => Drag(position, position, pause);

        /// <summary>
        /// Each phase gets its own frame: hover at the start point, press, move to the end point,
        /// release. A click is a drag with equal ends. The 1 + pause frames at the end let the
        /// release settle before the next input.
        /// </summary>
        private static void Drag(Vector2 from, Vector2 to, int pause = 20)
        {
            UnityEngine.Input.mousePosition = from;
            FrameLoop.Run(1);
            UnityEngine.Input.PressKey(KeyCode.Mouse0);
            FrameLoop.Run(1);
            UnityEngine.Input.mousePosition = to;
            FrameLoop.Run(1);
            UnityEngine.Input.ReleaseKey(KeyCode.Mouse0);
            FrameLoop.Run(1 + pause);
        }

        /// <summary>
        /// Holds Ctrl for a frame before the tap and releases it only after two more, so the
        /// shortcut sees Ctrl down while the key is pressed.
        /// </summary>
        private static void CtrlTap(KeyCode key)
        {
            UnityEngine.Input.PressKey(KeyCode.LeftControl);
            FrameLoop.Run(1);
            UnityEngine.Input.TapKey(key);
            FrameLoop.Run(2);
            UnityEngine.Input.ReleaseKey(KeyCode.LeftControl);
            FrameLoop.Run(2);
        }

        [Fact]
        public void AClickOnAnObjectSelectsItAndAClickOnEmptyMapClearsTheSelection()
        {
            // (800,450) is inside Left.
            Click(new Vector2(800, 450));
            Assert.True(_polygons.Left.IsSelected);

            // y 900 is above both apexes at 600, so the click hits empty map.
            Click(new Vector2(1000, 900));

            Assert.Equal(0, SelectionManager.Instance.SelectionCount);
            Assert.False(_polygons.Left.IsSelected);
        }

        [Fact]
        public void AClickOnAWellInALicenceSelectsTheWellAndAClickInTheLicenceAwayFromItSelectsTheLicence()
        {
            // A source with a layer of one wellbore over a layer of one licence around it, seeded in the backend.
            var (source, licence, well) = (System.Guid.NewGuid(), System.Guid.NewGuid(), System.Guid.NewGuid());
            // A new temporary folder per run, so each run seeds only these three files.
            var seed = Directory.CreateTempSubdirectory("dorvorio-pick").FullName;
            // GeoJSON positions are longitude then latitude. The well at (12.8, 66.2) is inside
            // this triangle because its latitude offset 0.2 is no greater than its longitude
            // offset 0.8 from the corner (12,66).
            File.WriteAllText(Path.Combine(seed, "licence.json"), $@"{{""type"":""Feature"",""geometry"":{{""type"":""Polygon"",""coordinates"":[[[12,66],[13,66],[13,67],[12,66]]]}},
                ""properties"":{{""ContentType"":""NpdLicence"",""DataType"":""NpdLicence"",""Name"":""PL990"",""ContentId"":""{licence}""}}}}");
            File.WriteAllText(Path.Combine(seed, "well.json"), $@"{{""type"":""Feature"",""geometry"":{{""type"":""Point"",""coordinates"":[12.8,66.2]}},
                ""properties"":{{""ContentType"":""NpdWellbore"",""DataType"":""NpdWellbore"",""Name"":""99/1-1"",""Type"":""EXPLORATION"",""TD"":""3000"",""PlotSymbol"":""1"",""ContentId"":""{well}""}}}}");
            // The source lists the Wells layer before the Licences layer and ties each layer to
            // its feature by ContentId.
            File.WriteAllText(Path.Combine(seed, "source.json"), $@"{{""ContentId"":""{source}"",""ContentType"":""DataSource"",""FileName"":""DataSource.json"",""Document"":{{""ContentId"":""{source}"",""Name"":""Pick"",""SubLayers"":[
                {{""ContentId"":""{System.Guid.NewGuid()}"",""Name"":""Wells"",""DataTypeInfoDto"":{{""Type"":""Wellbore"",""Kind"":""MapObject"",""ContentType"":""NpdWellbore""}},""LayerContent"":[""{well}""]}},
                {{""ContentId"":""{System.Guid.NewGuid()}"",""Name"":""Licences"",""DataTypeInfoDto"":{{""Type"":""Licence"",""Kind"":""MapObject"",""ContentType"":""NpdLicence""}},""LayerContent"":[""{licence}""]}}]}}}}");
            MainScene.Started.Server.Seed(seed);
            Singleton<DataManager>.Instance.LoadDataSourceFromId(source);
            MapObject wellObject = null, licenceObject = null;
            // The lambda stores both objects as it finds them. RunUntil returns false if they are
            // not both loaded within 1000 frames.
            Assert.True(FrameLoop.RunUntil(() => (wellObject = ContentManager.Instance.FindMapObject(well)) != null
                                                 && (licenceObject = ContentManager.Instance.FindMapObject(licence)) != null, 1000));
            var map = CameraManager.Instance.MapCamera;
            map.RepositionCameraInstantly(wellObject.BoundingBox.CenterWorld);
            // Zoom 12 is a relative step from the current zoom, as in ShowMap.
            map.Zoom(12 - map.CameraZoom);
            // The well can only be hit by a click once it has a visualizer, so the test waits for
            // it before clicking.
            Assert.True(FrameLoop.RunUntil(() => wellObject.CanGetVisualizer, 200));
            // The screen point of the well's centre under the new view, taken after the zoom so it
            // matches what the click hits.
            Vector2 onWell = map.Camera.WorldToScreenPoint(wellObject.BoundingBox.CenterWorld);

            Click(onWell);
            Assert.Equal(new IMapObjectIdentifier[] { wellObject }, SelectionManager.Instance.SelectedMapObjects);
            SelectionManager.Instance.ClearSelection();

            // 100 px above the well, still inside the licence, so only the licence is under the
            // pointer.
            Click(onWell + new Vector2(0, 100));
            Assert.Equal(new IMapObjectIdentifier[] { licenceObject }, SelectionManager.Instance.SelectedMapObjects);
            SelectionManager.Instance.ClearSelection();
            // Restores the fixed view that the shared triangles' coordinates depend on.
            ShowMap();
        }

        [Fact]
        public void ADeletedPolygonHandsBackItsVisualizer()
        {
            // Drawn at x 300, clear of the other two: its corners are (300,400), (500,400) and
            // (400,600).
            var third = DrawnPolygons.Draw(300);
            Assert.True(FrameLoop.RunUntil(() => Object.FindObjectsOfType<PolygonVisualizer>().Any(v => v.MapObject == third), 50));

            ((GenericPolygonMapObject)third).DeleteObject();
            // Deleting asks first; the confirm button in the delete warning carries it out.
            Commands.Click(UiManager.Instance.Canvases.MainCanvas.DeleteWarning.transform.Find("_confirmButtonRow/_confirmButton").gameObject);
            FrameLoop.Run(2);

            // The deleted object's visualizer no longer shows it, while Left and Right stay for
            // the later tests.
            Assert.DoesNotContain(Object.FindObjectsOfType<PolygonVisualizer>(), v => v.MapObject == third);
        }

        [Fact]
        public void ABoxSelectionSelectsTheObjectsInsideIt()
        {
            ToolsManager.Instance.ActivateTool(new BoxSelectionTool());

            // The box spans x 650 to 950 and y 350 to 650. That holds all of Left (700–900 by
            // 400–600) and stops short of Right, which starts at x 1100.
            Drag(new Vector2(650, 350), new Vector2(950, 650));
            ToolsManager.Instance.CancelTool();

            Assert.Equal(new IMapObjectIdentifier[] { _polygons.Left }, SelectionManager.Instance.SelectedMapObjects);
            // Clears the selection so later tests start without one.
            SelectionManager.Instance.ClearSelection();

            // A box started with Ctrl held is cancelled when Ctrl is let go first; the mouse
            // release after it selects nothing.
            UnityEngine.Input.mousePosition = new Vector2(650, 350);
            // Ctrl goes down two frames before the mouse press, so the box starts with Ctrl
            // already held.
            UnityEngine.Input.PressKey(KeyCode.LeftControl);
            FrameLoop.Run(2);
            UnityEngine.Input.PressKey(KeyCode.Mouse0);
            FrameLoop.Run(1);
            UnityEngine.Input.mousePosition = new Vector2(950, 650);
            FrameLoop.Run(1);
            // The box selection is in progress while both Ctrl and the button are held.
            Assert.True(SelectionManager.Instance.SelectionActive);
            UnityEngine.Input.ReleaseKey(KeyCode.LeftControl);
            FrameLoop.Run(2);
            Assert.False(SelectionManager.Instance.SelectionActive);
            UnityEngine.Input.ReleaseKey(KeyCode.Mouse0);
            FrameLoop.Run(2);
            // The release after the cancel selects nothing, not even Left, which lies inside the
            // cancelled box.
            Assert.Empty(SelectionManager.Instance.SelectedMapObjects);
        }

        [Fact]
        public void ARadiusSelectionSelectsTheObjectWithAVertexInItWhichTheTaskbarHidesShowsAndClears()
        {
            const string Taskbar = "MainCanvasPrefab(Clone)/MainTaskbar/SelectionTaskbar/";
            ToolsManager.Instance.ActivateTool(new RadiusSelectionTool());

            // The drag sets a 130 px radius around (1200,500). Right's apex (1200,600) is 100 px
            // away and inside it; its base corners are about 141 px away. Left's nearest corner,
            // (900,400), is about 316 px away, so only Right is selected.
            Drag(new Vector2(1200, 500), new Vector2(1330, 500));
            Assert.Equal(new IMapObjectIdentifier[] { _polygons.Right }, SelectionManager.Instance.SelectedMapObjects);

            // The second visibility button hides the selected Right and leaves Left shown.
            Commands.Click(Commands.Find(Taskbar + "_selectionContainer/_visibilityRadioButtons/_buttons_2Row/_buttons_2"));
            Assert.True(FrameLoop.RunUntil(() => !_polygons.Right.IsActive && _polygons.Left.IsActive, 50));
            // Resetting custom visibility shows Right again.
            Commands.Click(Commands.Find(Taskbar + "_customVisibilityContainer/_resetCustomVisibilityButtonRow/_resetCustomVisibilityButton"));
            Assert.True(FrameLoop.RunUntil(() => _polygons.Right.IsActive, 50));
            // The first visibility button hides the unselected Left.
            Commands.Click(Commands.Find(Taskbar + "_selectionContainer/_visibilityRadioButtons/_buttons_1Row/_buttons_1"));
            Assert.True(FrameLoop.RunUntil(() => !_polygons.Left.IsActive, 50));

            // Clearing the selection also shows the objects that only-selected hid.
            Commands.Click(Commands.Find(Taskbar + "_selectionContainer/_clearSelectionButtonRow/_clearSelectionButton"));
            Assert.True(FrameLoop.RunUntil(() => _polygons.Left.IsActive, 50));
            Assert.Equal(0, SelectionManager.Instance.SelectionCount);
            // GameObject.Find returns null for an inactive or absent object, so the selection
            // container is gone once nothing is selected.
            Assert.Null(GameObject.Find(Taskbar + "_selectionContainer"));
        }

        [Fact]
        public void AMovedVertexIsUndoneAndRedoneOnCtrlZAndCtrlY()
        {
            // A double click on Right at (1200,450) opens it for editing; the 150 frames give the
            // edit view time to open.
            Click(new Vector2(1200, 450), 0);
            Click(new Vector2(1200, 450));
            FrameLoop.Run(150);
            // Reapplies the fixed view so the drag below starts on Right's base corner at
            // (1100,400).
            ShowMap();
            var vertex = ToolsManager.Instance.GetComponentsInChildren<PolygonToolObject>().Single().Points.First();
            var before = vertex.GeoPosition;

            // Drags the corner 50 px left and 50 px up; the GeoPosition check shows that the drag
            // moved the tracked vertex.
            Drag(new Vector2(1100, 400), new Vector2(1050, 350));
            var moved = vertex.GeoPosition;
            Assert.NotEqual(before, moved);

            CtrlTap(KeyCode.Z);
            Assert.Equal(before, vertex.GeoPosition);

            CtrlTap(KeyCode.Y);
            Assert.Equal(moved, vertex.GeoPosition);
            // Leaves edit mode so the next test sees no edit tool object.
            ToolsManager.Instance.ExitMapObjectEdit(false);
        }

        [Fact]
        public void ATrianglesVerticesCanBeDeletedInItsEditViewOnlyOnceAFourthIsAdded()
        {
            // Clears the hovered UI object left from earlier tests before the map is driven.
            UnityEngine.EventSystems.EventSystem.current.hoveredGameObject = null;
            // One entry per vertex row in the edit view, true where that row's button can be
            // clicked.
            bool[] Deletable() => Object.FindObjectsOfType<GeoPositionInput>().Select(r => r.GetComponentInChildren<UnityEngine.UI.Button>().interactable).ToArray();
            Edit(new Vector2(800, 450));
            // With only three vertices, no vertex of Left can be deleted.
            Assert.Equal(new[] { false, false, false }, Deletable());

            // A press on the triangle's base inserts a vertex there.
            ShowMap();
            // (800,400) lies on Left's base, which runs from 700 to 900 at y 400.
            Click(new Vector2(800, 400));
            Assert.Equal(4, ToolsManager.Instance.GetComponentsInChildren<PolygonToolObject>().Single().Points.Count());
            // With four vertices, every row's button becomes clickable within 50 frames.
            Assert.True(FrameLoop.RunUntil(() => Deletable().All(d => d), 50));

            // The other triangle's rows, the same ones taken over, are disabled again.
            ToolsManager.Instance.ExitMapObjectEdit(false);
            Edit(new Vector2(1200, 450));
            // Right is a triangle, so its rows are locked again even though they are the rows
            // Left's edit just unlocked.
            Assert.Equal(new[] { false, false, false }, Deletable());
            ToolsManager.Instance.ExitMapObjectEdit(false);
            ShowMap();
        }

        /// <summary>A double click on the polygon at the point opens its edit view.</summary>
        private static void Edit(Vector2 at)
        {
            ShowMap();
            Click(at, 0);
            Click(at);
            FrameLoop.Run(150);
        }

        [Fact]
        public void AnObjectTaggedWithTheToolsWidgetsTagIsCountedInTheTagsPanel()
        {
            // Activates the tags tool from the tools widget; the next two clicks tag Left and
            // Right.
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/WidgetContainer/ToolsWidget/_tagButtonRow/_tagButton"));
            UnityEngine.EventSystems.EventSystem.current.hoveredGameObject = null;
            Click(new Vector2(800, 450));
            Click(new Vector2(1200, 450));
            ToolsManager.Instance.CancelTool();
            // Single throws unless exactly one tag holds Left, and Right must be in that same tag.
            var tag = TagsManager.Instance.Tags.Single(t => t.ReferencedTaggedMapObjects.Contains(_polygons.Left));
            Assert.Contains(_polygons.Right, tag.ReferencedTaggedMapObjects);

            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Windows/_clickHandler"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Tags (beta)/_buttonRow/_button"));
            UnityEngine.EventSystems.EventSystem.current.hoveredGameObject = null;

            var labels = Object.FindObjectOfType<TagsPanelContent>().TagsInput.GetComponentsInChildren<TMP_Text>().Select(t => t.text);
            // The tags panel labels a tag with its name and its object count, here "Name (2)".
            Assert.Contains($"{tag.Name} ({tag.ReferencedTaggedMapObjects.Count()})", labels);

            // A deleted tag untags each of its objects.
            var untagged = new System.Collections.Generic.List<MapObject>();
            // Collects each object that the delete untags; the handler is removed again so later
            // tests do not add to this list.
            TagsManager.Instance.OnUnTagged += untagged.Add;
            TagsManager.Instance.DeleteTag(tag);
            TagsManager.Instance.OnUnTagged -= untagged.Add;
            Assert.Equal(2, untagged.Count);
            Assert.Contains(_polygons.Left, untagged);
            Assert.Contains(_polygons.Right, untagged);
        }

        [Fact]
        public void AScreenshotIsSavedAsAPngOfTheScreensSize()
        {
            // The "N" format gives a GUID of 32 hex digits without hyphens, so each run writes to
            // a folder of its own.
            var folder = Path.Combine(Path.GetTempPath(), "dorvorio-screenshots-" + System.Guid.NewGuid().ToString("N"));
            ApplicationSettings.UserPreferences.ScreenshotExportPath = folder;

            UiManager.Instance.TakeScreenshot();

            // Single requires the screenshot call to have written exactly one PNG by the time it
            // returns.
            var png = File.ReadAllBytes(Directory.GetFiles(folder, "*.png").Single());
            // A PNG file has an 8-byte signature, then the IHDR chunk's length and type, so the
            // big-endian width sits in bytes 16–19 and the height in 20–23. For example, 00 00 07
            // 80 reads as 1920.
            Assert.Equal(Screen.width, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
            Assert.Equal(Screen.height, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
            // Deletes the folder and the screenshot in it.
            Directory.Delete(folder, true);
        }
    }
}
