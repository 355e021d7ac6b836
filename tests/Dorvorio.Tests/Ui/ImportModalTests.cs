/*
 * Drives File > Import end to end. Each test makes a layer of the user's, opens an import kind and
 * answers the file browser with a file written to a temp folder. It then checks the preview before
 * uploading into that layer. The helpers chain in order: OpenAndPick opens the panel and loads the
 * file, and PickObject or Upload step Next into the object or layer tab. Upload waits until the
 * layer's content resolves to drawn map objects. The document and production profile tests first
 * seed and draw a field so it can be picked, then check its attachments.
 */
using System;
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.GeoJson.Visualizers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments;
using Dorvorio.Pres.MonoBehaviours.UI.Popups.Surfaces;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.HoverInfoWidget;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Tests.TestSupport;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// File > Import in the started program: a file picked in an import panel is read and
    /// previewed, then uploaded into a layer of the user's.
    /// </summary>
    [Collection("FrameLoop")]
    public class ImportModalTests
    {
        /// <summary>
        /// This is the root of the import modal's hierarchy; each panel path appends the panel's
        /// name and the path under it.
        /// </summary>
        private const string Modal = "MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_ImportModal(Clone)/";

        /// <summary>A data source of the user's with one layer of the data type, loaded with its permissions as the program loads one.</summary>
        private static string NewLayer(DataType dataType, params Guid[] content)
        {
            // A random six-character suffix keeps layer names unique across tests and runs, which
            // the Single lookups by name rely on.
            var name = "Imported " + dataType + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
            MainScene.Started.LoadSource(name, name, new DataTypeInfoDto(dataType.ToString(), "MapObject", dataType.ToString()), content.ToList());
            // The wait covers both the source's arrival and its permission load, so the later
            // steps that list or pick the layer find it ready.
            Assert.True(FrameLoop.RunUntil(() => Singleton<DataManager>.Instance.DataSources.Any(s => s.Name == name && s.PermissionLoader.HasPermissionsLoaded), 500));
            return name;
        }

        /// <summary>A field seeded as the backend's reference data (README "Start"), in a layer of the user's, drawn.</summary>
        private static void SeededField(string name)
        {
            var id = Guid.NewGuid();
            var seed = Directory.CreateTempSubdirectory("dorvorio-fields").FullName;
            // GeoJSON coordinates are longitude then latitude: this is a triangle between 2 and 3
            // east and 60 and 61 north, with the given name and a fresh content id.
            File.WriteAllText(Path.Combine(seed, "field.json"), $@"{{""type"":""Feature"",""geometry"":{{""type"":""Polygon"",""coordinates"":[[[2,60],[3,60],[3,61],[2,60]]]}},
                ""properties"":{{""ContentType"":""NpdField"",""DataType"":""NpdField"",""Name"":""{name}"",""ContentId"":""{id}""}}}}");
            MainScene.Started.Server.Seed(seed);
            var layerName = NewLayer(DataType.Field, id);
            var source = Singleton<DataManager>.Instance.DataSources.Single(s => s.Name == layerName);
            // The source is loaded and drawn explicitly; the field's map object appearing under
            // its id shows it is ready to be picked.
            source.LoadAndDrawData(source.SubLayers);
            Assert.True(FrameLoop.RunUntil(() => Singleton<ContentManager>.Instance.FindMapObject(id) != null, 1000));
        }

        /// <summary>Next to the object list, the object searched by name and picked from it.</summary>
        private static void PickObject(ImportModalContent content, string name)
        {
            Commands.Click(content.NextButton.gameObject);
            FrameLoop.Run(2);
            Commands.Type(content.ItemInputFieldSearch.gameObject, name);
            // The search fills the list over frames. The button is clicked through the full scene
            // path built from the panel's name, so the item's name must equal the searched name.
            Assert.True(FrameLoop.RunUntil(() => content.MapObjectList.transform.Find("_content/" + name) != null, 500));
            Commands.Click(Commands.Find(Modal + content.transform.parent.name + "/_importModalContent/MapObjectList/_content/" + name + "/_buttonRow/_button"));
            FrameLoop.Run(2);
        }

        /// <summary>The object's info panel opened from the import's summary, on its Attachments tab: whether it lists the text.</summary>
        private static bool ListsAttachment(ImportModalContent content, string name, string listed)
        {
            Commands.Click(Commands.Find(Modal + content.transform.parent.name + "/_importModalContent/MapObjectActionLayout/_openInfoPanelButtonRow/_openInfoPanelButton"));
            FrameLoop.Run(5);
            // Single throws if no info panel, or more than one, shows the name, so exactly one
            // such panel may be open.
            var panel = UnityEngine.Object.FindObjectsOfType<InfoPanelContent>().Single(p => p.GetComponentsInChildren<TMP_Text>().Any(t => t.text == name));
            Commands.Click(panel.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<TMP_Text>()?.text == "Attachments").gameObject);
            // This is true only if the attachments list shows the text within the frame limit.
            return FrameLoop.RunUntil(() => panel.GetComponentInChildren<MapObjectAttachmentsUi>().GetComponentsInChildren<TMP_Text>().Any(t => t.text == listed), 500);
        }

        /// <summary>File > Import, the import kind's button, then the file answered to its import button.</summary>
        private static ImportModalContent OpenAndPick(string kindButton, string panel, string file)
        {
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/File/_clickHandler"));
            FrameLoop.Run(2);
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Import/_buttonRow/_button"));
            FrameLoop.Run(2);
            Commands.Click(Commands.Find(Modal + kindButton + "/_buttonRow/_button"));
            FrameLoop.Run(2);
            // The answer is set before the import button is clicked, so the picker the click opens
            // returns this path.
            FileBrowser.SetNextAnswer(file);
            Commands.Click(Commands.Find(Modal + panel + "/_importModalContent/ImportFileButtonRow/ImportFileButton"));
            FrameLoop.Run(5);
            return Commands.Find(Modal + panel + "/_importModalContent").GetComponent<ImportModalContent>();
        }

        private static string Write(string name, string text)
        {
            // Each call gets its own temp folder, so files of the same name in different tests do
            // not collide.
            var path = Path.Combine(Directory.CreateTempSubdirectory("dorvorio-import").FullName, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ABrokenGeoJsonIsInvalidAndTwoPolygonsArePreviewedAndUploadedAsApplicationAreas()
        {
            var layerName = NewLayer(DataType.ApplicationArea);
            var path = Write("areas.geojson", @"{""type"":""FeatureCollection"",""features"":[
                {""type"":""Feature"",""properties"":{""Name"":""North"",""Operator"":""Equinor""},""geometry"":{""type"":""Polygon"",""coordinates"":[[[2.0,60.0],[3.0,60.0],[3.0,61.0],[2.0,60.0]]]}},
                {""type"":""Feature"",""properties"":{""Name"":""South"",""Operator"":""Aker BP""},""geometry"":{""type"":""Polygon"",""coordinates"":[[[2.0,58.0],[3.0,58.0],[3.0,59.0],[2.0,58.0]]]}}]}");

            // The broken file is truncated JSON, giving no valid indicator and no previews; the
            // same panel then takes the valid file through a second pick.
            var content = OpenAndPick("_shapeImportButton", "_shapeImport", Write("broken.geojson", @"{""type"":""FeatureCollection"",""features"":[{"));
            Assert.False(content.FileValidIndicator.gameObject.activeSelf);
            Assert.Empty(content.FeaturePreviewLayout.GetComponentsInChildren<FeaturePreviewUi>());
            FileBrowser.SetNextAnswer(path);
            Commands.Click(content.ImportFileButton.gameObject);
            FrameLoop.Run(5);

            Assert.Equal("2 entries", content.NumberOfEntriesText.text);
            Assert.Equal("Geometry: Polygon", content.GeometryTypeText.text);
            Assert.Equal(2, content.FeaturePreviewLayout.GetComponentsInChildren<FeaturePreviewUi>().Length);

            var dataType = content.ImportDataType.DropdownTmp;
            // The data type is chosen by setting the TMP dropdown's index to the option with that
            // text.
            dataType.value = dataType.options.FindIndex(o => o.text == "application");
            FrameLoop.Run(2);
            // This Next and the one inside Upload step through two tabs before the layer tab is
            // reached.
            Commands.Click(content.NextButton.gameObject);
            FrameLoop.Run(2);
            var drawn = Upload(content, layerName, 2);
            Assert.Equal(new[] { "North", "South" }, drawn.Select(m => m.Name.Value).OrderBy(n => n));
        }

        [Fact]
        public void AZmapGridIsUploadedAsASurfaceDrawnAfterARestartWithContoursAtItsValuesAndItsRangeInTheLegend()
        {
            var layerName = NewLayer(DataType.Surface);
            // There are five data lines of four values each, the value being 2000 + 10c + 5r for
            // line c and position r. The grid therefore spans 2000 (first value) to 2055 (last
            // line's last value).
            var grid = Write("grid.zmap", "@GRID HEADER, GRID, 4\n15, 0.1000000E+31, , 7, 1\n4, 5, 450000.0, 454000.0, 6700000.0, 6703000.0\n0.0, 0.0, 0.0\n@\n" +
                string.Concat(Enumerable.Range(0, 5).Select(c => string.Concat(Enumerable.Range(0, 4).Select(r => $" {2000 + 10 * c + 5 * r}.0")) + "\n")));

            var content = OpenAndPick("_surfaceImportButton", "_surfaceImport", grid);
            // The UTM zone, the depth unit choice and the apply toggle are all set before the
            // single surface's preview is awaited.
            Commands.Type(content.UtmZoneInput.InputField.gameObject, "31");
            Commands.Select(content.DepthUnitDropdown.Dropdown.gameObject, 2);
            Commands.Click(content.ApplyUtmInputToggle.gameObject);
            Assert.True(FrameLoop.RunUntil(() => content.FeaturePreviewLayout.GetComponentsInChildren<FeaturePreviewUi>().Length == 1, 500));

            var id = Upload(content, layerName, 1).Single().ContentId;

            // As after a restart: the source unloaded, the surface manager empty, the source loaded as the start loads it.
            var source = Singleton<DataManager>.Instance.DataSources.Single(s => s.Name == layerName);
            // Removing the source's data and clearing the surface manager's three collections
            // leaves nothing cached, so the reload must rebuild the surface from the backend.
            Singleton<ContentManager>.Instance.RemoveData(source.ContentId);
            var surfaces = DataManagerFactory.GetSurfaceManager();
            surfaces._surfaces.Clear();
            surfaces.SurfaceObjectCollection.Clear();
            surfaces.SurfaceTexturesFromCloud.Clear();
            Singleton<ContentManager>.Instance.LoadAndDrawData(source, source.SubLayers);
            GeologicalSurface surface = null;
            Assert.True(FrameLoop.RunUntil(() => (surface = Singleton<ContentManager>.Instance.FindMapObject(id) as GeologicalSurface) != null, 1000));
            // The surface's name is the uploaded file's name without its extension.
            Assert.Equal("grid", surface.SurfaceName);

            var map = CameraManager.Instance.MapCamera;
            map.RepositionCameraInstantly(surface.BoundingBox.CenterWorld);
            // The camera is centred on the surface's bounding box, and Zoom receives the
            // difference between 12 and the current zoom before the contours are drawn.
            map.Zoom(12 - map.CameraZoom);
            // The surface's "Surface settings" option, shown as its menu shows it.
            var settings = surface.Options.OfType<SubMenu>().Single(o => o.Label == "Surface settings");
            var popup = settings.GetSubMenuPopupPanel();
            // The popup is filled as the menu would fill it and forced visible, so its inputs can
            // be typed into and clicked.
            settings.OnShowSubMenu(popup);
            popup.SetVisibleForced(true, true);
            Commands.Type(popup.transform.Find("_contourIntervalInputRow/_contourIntervalInput").gameObject, "10");
            Commands.Click(popup.transform.Find("_contoursToggleRow/_contoursToggle").gameObject);
            SurfaceVisualizer drawn = null;
            LineRenderer[] contours = null;
            // Contour line renderers are named by their level and found under the surface's
            // visualizer; the wait ends once at least one exists.
            Assert.True(FrameLoop.RunUntil(() => (contours = (drawn = UnityEngine.Object.FindObjectsOfType<SurfaceVisualizer>().SingleOrDefault(v => v.MapObject == surface))
                ?.GetComponentsInChildren<LineRenderer>().Where(l => l.name.StartsWith("Contour")).ToArray() ?? new LineRenderer[0]).Length > 0, 1000));
            // At interval 10 over 2000 to 2055 the expected levels are 2010 to 2050; Distinct
            // folds levels that are drawn by several renderers.
            Assert.Equal(new[] { "Contour 2010", "Contour 2020", "Contour 2030", "Contour 2040", "Contour 2050" }, contours.Select(l => l.name).Distinct().OrderBy(n => n));

            // Only legend texts ending in the metre suffix are kept. Min and Max then compare them
            // as strings, which orders them by value while every label has four digits.
            var legend = UnityEngine.Object.FindObjectOfType<SurfaceLegendWidget>().GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Where(t => t.EndsWith(" m")).ToList();
            // The expected extremes lie just outside the grid's 2000 to 2055.
            Assert.Equal(("1998 m", "2058 m"), (legend.Min(), legend.Max()));
        }

        [Fact]
        public void ADocumentIsUploadedOntoAFieldPickedFromTheObjectListAndListedInItsAttachments()
        {
            SeededField("Gudrun");
            var content = OpenAndPick("_documentImportButton", "_documentImport", Write("gudrun-report.txt", "Gudrun: well report"));
            // A single text file counts as one entry.
            Assert.Equal("1 entries", content.NumberOfEntriesText.text);

            PickObject(content, "Gudrun");
            Commands.Click(content.CreateButton.gameObject);
            // Success is read from the summary text once the upload finishes; the info panel is
            // then opened from the same summary.
            Assert.True(FrameLoop.RunUntil(() => content.SuccessCountText.text == "Successfully uploaded all the documents.", 1000));
            Assert.True(ListsAttachment(content, "Gudrun", "gudrun-report.txt"));
        }

        [Fact]
        public void AProductionProfileIsUploadedOntoTheFieldItNamesIntoANewProfileSetAndListedInItsAttachments()
        {
            SeededField("Snorre");
            var workbook = new XSSFWorkbook();
            // The cells are written at fixed addresses on two sheets; strings stay text and
            // numbers are stored as doubles.
            foreach (var (sheetName, address, value) in new (string, string, object)[] { ("Generell info og kommentarer", "D7", "Snorre"), ("Profil_1", "H7", "Snorre base"),
                         ("Profil_1", "I7", "RC 4"), ("Profil_1", "J7", "F"), ("Profil_1", "AT35", "Million USD"), ("Profil_1", "H39", 2025), ("Profil_1", "O39", 1.5) })
            {
                var sheet = workbook.GetSheet(sheetName) ?? workbook.CreateSheet(sheetName);
                // NPOI's CellReference turns the A1 address into a zero-based row and column;
                // missing sheets and rows are created on first use.
                var at = new CellReference(address);
                var cell = (sheet.GetRow(at.Row) ?? sheet.CreateRow(at.Row)).CreateCell(at.Col);
                if (value is string text) cell.SetCellValue(text);
                else cell.SetCellValue(Convert.ToDouble(value));
            }
            // The text write only creates an empty file at a temp path; File.Create then truncates
            // it for the workbook.
            var path = Write("snorre.xlsx", "");
            using (var file = File.Create(path)) workbook.Write(file);

            var content = OpenAndPick("_productionProfileImportButton", "_productionProfileImport", path);
            // The profile names its field, which the import searches for and lists.
            Assert.True(FrameLoop.RunUntil(() => content.MapObjectList.transform.Find("_content/Snorre") != null, 1000));
            PickObject(content, "Snorre");
            Commands.Click(content.NextButton.gameObject);
            FrameLoop.Run(2);
            // A new profile set, then picked in the list of the field's sets.
            var panel = Modal + "_productionProfileImport/_importModalContent/";
            Commands.Type(Commands.Find(panel + "ProfileDrawer/_labeledNameInput/_inputFieldTmpRow/_inputFieldTmp"), "Snorre plan");
            Commands.Click(Commands.Find(panel + "ProfileDrawer/_createButtonRow/_createButton"));
            // Its menu shows once the set's permissions are loaded, which a pick needs.
            InfoPanelProfileSetItem set = null;
            // The set's item appears before its permissions load; an active menu trigger shows
            // that it can be picked.
            Assert.True(FrameLoop.RunUntil(() => (set = content.ProfileLayout.GetComponentsInChildren<InfoPanelProfileSetItem>()
                .FirstOrDefault(i => i.ProfileSetName == "Snorre plan" && i.transform.Find("_menuTrigger").gameObject.activeSelf)) != null, 500));
            Commands.Click(set.transform.Find("_profileSetButtonRow/_profileSetButton").gameObject);
            FrameLoop.Run(2);
            // Picking the set is expected to reveal the create button.
            Assert.True(content.CreateButton.gameObject.activeInHierarchy);
            Commands.Click(content.CreateButton.gameObject);
            Assert.True(FrameLoop.RunUntil(() => content.SuccessCountText.text == "Successfully uploaded all production profiles.", 1000));
            // The profile is listed under its profile name from the workbook, not under the file's
            // name.
            Assert.True(ListsAttachment(content, "Snorre", "Snorre base"));
        }

        /// <summary>Next to the layer tab, the layer picked, Create; the map objects drawn from the uploaded ones.</summary>
        private static MapObject[] Upload(ImportModalContent content, string layerName, int count)
        {
            Commands.Click(content.NextButton.gameObject);
            FrameLoop.Run(2);
            // The target layer is found by its name among the layer input's items and selected
            // directly.
            var layer = content.LayerInput.LayoutItems.Single(l => l.Layer.Name == layerName);
            content.LayerInput.SetSelected(new[] { layer }, true);
            FrameLoop.Run(2);
            Commands.Click(content.CreateButton.gameObject);

            MapObject[] drawn = null;
            // The layer's content ids are resolved to map objects; the wait ends when exactly
            // count of them are drawn, and those are returned.
            Assert.True(FrameLoop.RunUntil(() => (drawn = layer.Layer.LayerContent.Select(Singleton<ContentManager>.Instance.FindMapObject)
                .Where(m => m != null).ToArray()).Length == count, 1000));
            return drawn;
        }
    }
}
