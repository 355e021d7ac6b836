/*
 * Drives the started program through its user interface to check a prospect's info panel,
 * attachments, export and layer deletion. LoadProspects derives two prospect polygons in the
 * backend store, loads them as a new data source and waits until both are drawn. DoubleClick
 * centres the map camera on one prospect and sends two mouse clicks to open its panel. OpenedUrl
 * captures the URL the program writes to the console when a link is clicked. Both tests share the
 * running scene, so each ends by clearing the selection and unloading its source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using ApiServer;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// A prospect of the user's in the started program: its info panel from a double click on the
    /// map, with comments, a document and an image attached; its export; its layer deleted.
    /// </summary>
    [Collection("FrameLoop")]
    public class InfoPanelTests
    {
        /// <summary>
        /// Hierarchy path prefix of the popups container; popups opened from the info panel and
        /// from the layers modal are found under it by their clone names.
        /// </summary>
        private const string Popups = "MainCanvasPrefab(Clone)/PopupsContainer/";

        /// <summary>Two prospects at longitude lon, in a data source of the user's, loaded and drawn.</summary>
        private static (DataSource Source, MapObjectSubLayer Layer) LoadProspects(string sourceName, double lon)
        {
            var store = MainScene.Started.Server.Store;
            var me = store.FindUser(MainScene.Email);
            var ids = new List<Guid>();
            // Alder spans lon to lon + 0.4 and Birch spans lon + 0.6 to lon + 1.0, both between
            // latitudes 64 and 64.2, so the two squares never overlap; with lon 10, Alder covers
            // 10 to 10.4 and Birch covers 10.6 to 11.
            foreach (var (name, x) in new[] { ("Alder", lon), ("Birch", lon + 0.6) })
            {
                var feature = JObject.Parse($@"{{""type"":""Feature"",""geometry"":{{""type"":""Polygon"",""coordinates"":[[[{x},64],[{x + 0.4},64],[{x + 0.4},64.2],[{x},64.2],[{x},64]]]}},
                    ""properties"":{{""Name"":""{name}"",""Type"":1,""Play"":""Jurassic"",""ReportedByCompany"":""Aker BP""}}}}");
                // Derive stores the feature as the user's prospect content and returns the
                // drawing, whose properties carry the new content id; the last argument hands on
                // deep clones of the properties.
                var drawing = SurfaceEndpoints.Derive(store, me, feature, "Prospect", "Prospect", "NpdProspect", ("", "", ""), p => (JObject)p.DeepClone());
                ids.Add(Guid.Parse((string)drawing["properties"]["ContentId"]));
            }
            // The ids become the content of the new source's layer; LoadSource returns the
            // source's content id, which is used to find the source among the data manager's
            // sources.
            var id = MainScene.Started.LoadSource(sourceName, "Prospects", new DataTypeInfoDto("Prospect", "MapObject", "Prospect"), ids);
            DataSource source = null;
            // Drawing starts only after the source is listed and its permissions have loaded; if
            // RunUntil returns false, the assert fails instead of the test waiting forever.
            Assert.True(FrameLoop.RunUntil(() => (source = Singleton<DataManager>.Instance.DataSources.FirstOrDefault(s => s.ContentId == id)) != null && source.PermissionLoader.HasPermissionsLoaded, 500));
            source.LoadAndDrawData(source.SubLayers);
            MapObjectSubLayer layer = null;
            // Waits until the layer manager holds the map-object sublayer matching the source's
            // only sublayer, with both prospects in it; Single throws if the source has more than
            // one sublayer.
            Assert.True(FrameLoop.RunUntil(() => (layer = Singleton<LayerManager>.Instance.SubLayers.OfType<MapObjectSubLayer>().FirstOrDefault(l => l.ContentId == source.SubLayers.Single().ContentId)) != null && layer.MapObjects.Count() == 2, 1000));
            return (source, layer);
        }

        /// <summary>A double click on the map where the object lies, as the map camera shows it from above.</summary>
        private static InfoPanel DoubleClick(MapObject mapObject)
        {
            // A modal left open from an earlier step would cover the map and take the clicks, so
            // it is closed first.
            if (UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CurrentOpenModal.Value != null)
                UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();
            // An earlier info panel's camera move ends first.
            FrameLoop.Run(150);
            var map = CameraManager.Instance.MapCamera;
            // The map is centred on the object's bounding box, and passing the difference from the
            // current zoom brings it to zoom 9, so the click lands on the object whatever the
            // earlier view was.
            map.RepositionCameraInstantly(mapObject.BoundingBox.CenterWorld);
            map.Zoom(9 - map.CameraZoom);
            FrameLoop.Run(2);
            // Cleared so that no UI element hovered in an earlier step is taken as being under the
            // pointer.
            EventSystem.current.hoveredGameObject = null;
            UnityEngine.Input.mousePosition = Camera.main.WorldToScreenPoint(mapObject.BoundingBox.CenterWorld);
            // Two press and release pairs, with each step one frame apart, make up the double
            // click; the 20 frames after it let the panel open.
            for (var i = 0; i < 2; i++)
            {
                UnityEngine.Input.PressKey(KeyCode.Mouse0);
                FrameLoop.Run(1);
                UnityEngine.Input.ReleaseKey(KeyCode.Mouse0);
                FrameLoop.Run(1);
            }
            FrameLoop.Run(20);
            // Single fails if no panel, or more than one, shows this object.
            return UnityEngine.Object.FindObjectsOfType<InfoPanel>().Single(p => p.MapObject == mapObject);
        }

        /// <summary>Clicks the object and returns the URL the program opens then.</summary>
        private static string OpenedUrl(GameObject go)
        {
            // The program reports an opened URL by writing a line that starts with "[OpenURL] " to
            // standard output, so output goes to a writer while clicking; the finally block
            // restores it even if the wait fails.
            var console = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try
            {
                Commands.Click(go);
                Assert.True(FrameLoop.RunUntil(() => written.ToString().Contains("[OpenURL] "), 3000));
            }
            finally
            {
                Console.SetOut(console);
            }
            // Substring(10) drops the ten characters of "[OpenURL] ", so "[OpenURL] x" gives "x";
            // Single fails if the click wrote two such lines.
            return written.ToString().Split('\n').Single(l => l.StartsWith("[OpenURL] ")).Substring(10).Trim();
        }

        [Fact]
        public void AClickedProspectsInfoPanelListsItsAttributesAndItsCommentsDocumentsAndImages()
        {
            // Longitude 10 keeps these prospects apart from the export test's prospects at 14 on
            // the shared map.
            var (source, layer) = LoadProspects("Info source", 10.0);
            var birch = layer.MapObjects.Single(m => m.Name == "Birch");
            var panel = DoubleClick(birch);
            Assert.Contains(panel.GetComponentsInChildren<TMP_Text>(), t => t.text == "<b>ReportedByCompany:</b> Aker BP");

            // Switches the panel to its Attachments tab by finding the tab button whose label
            // reads so.
            Commands.Click(panel.transform.Find("InfoPanelContentPrefab(Clone)/_tabButtonsContainer").GetComponentsInChildren<Button>()
                .Single(b => b.GetComponentInChildren<TMP_Text>().text == "Attachments").gameObject);
            var attachments = panel.transform.Find("InfoPanelContentPrefab(Clone)/_attachments");
            Transform Part(string path) => attachments.Find(path);
            // Returns the texts of all labels in a drawer's content; the waits below look for a
            // comment or a file name among them.
            string[] Listed(string drawer) => Part(drawer + "/_content").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
            var addComment = Part("_commentsDrawer/_addFileButtonRow/_addFileButton").gameObject;
            // An empty comment is not sent.
            Commands.Click(addComment);
            Commands.Type(Part("_commentInputFieldRow/_commentInputField").gameObject, "Drill it first");
            Commands.Click(addComment);
            Assert.True(FrameLoop.RunUntil(() => Listed("_commentsDrawer").Contains("Drill it first"), 3000));
            // Exactly one comment item shows that the earlier click with an empty field added
            // nothing.
            Assert.Single(Part("_commentsDrawer/_content").GetComponentsInChildren<InfoPanelCommentItem>());

            // The files go in a fresh temporary folder; the PDF is a short text with a PDF header,
            // and its bytes are compared with the download below.
            var folder = Directory.CreateTempSubdirectory("dorvorio-attachments").FullName;
            var pdf = Path.Combine(folder, "proposal.pdf");
            File.WriteAllText(pdf, "%PDF-1.4 Birch well proposal");
            var png = Path.Combine(folder, "seismic.png");
            // An inline PNG; the lightbox check below expects its sprite to be 8 by 6.
            File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAGCAIAAABxZ0isAAAAEUlEQVR4nGM4kWKEFTEMpAQAV7NBobHoYDcAAAAASUVORK5CYII="));
            // Documents and images share one flow: the drawer's add button opens the attachment
            // popup, the file browser returns the set path, and the popup's upload button sends
            // the file.
            foreach (var (drawer, file) in new[] { ("_filesDrawer", pdf), ("_imagesDrawer", png) })
            {
                Commands.Click(Part(drawer + "/_addFileButtonRow/_addFileButton").gameObject);
                FrameLoop.Run(2);
                // The answer is set before the upload click, because that click is what asks the
                // file browser for a path.
                FileBrowser.SetNextAnswer(file);
                Commands.Click(Commands.Find(Popups + "_popupPrefabs_InfoPanelAttachmentPopup(Clone)/_uploadFileButtonRow/_uploadFileButton"));
                Assert.True(FrameLoop.RunUntil(() => Listed(drawer).Contains(Path.GetFileName(file)), 3000));
            }

            // The first button in the files drawer opens the uploaded document; downloading its
            // URL must return exactly the bytes written to the PDF.
            var url = OpenedUrl(Part("_filesDrawer/_content").GetComponentInChildren<Button>().gameObject);
            using (var http = new HttpClient())
            {
                Assert.Equal(File.ReadAllBytes(pdf), http.GetByteArrayAsync(url).Result);
            }
            Commands.Click(Part("_imagesDrawer/_content").GetComponentInChildren<InfoPanelImageItem>().transform.Find("_openButtonRow/_openButton").gameObject);
            var lightbox = UiManager.Instance.Modals.GetModal<LightboxModal>();
            var image = lightbox.transform.Find("_imageRow/_image").GetComponent<Image>();
            // The sprite is awaited before its size is checked against the 8 by 6 image.
            Assert.True(FrameLoop.RunUntil(() => image.sprite != null, 3000));
            Assert.Equal(new Vector2(8, 6), image.sprite.rect.size);
            // Cleanup for the later tests in the collection: close the lightbox, clear the
            // selection, unload the source and give the unload 100 frames.
            UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();
            SelectionManager.Instance.ClearSelection();
            source.UnloadAllData();
            FrameLoop.Run(100);
        }

        [Fact]
        public void AProspectsExportLinksAShapefileOfItAndItsLayerIsDeletedAfterItsWarning()
        {
            // Longitude 14 keeps these prospects apart from the info test's prospects at 10.
            var (source, layer) = LoadProspects("Export source", 14.0);
            var alder = layer.MapObjects.Single(m => m.Name == "Alder");
            var panel = DoubleClick(alder);
            // The panel header's options button opens the options popup, whose Export item opens
            // the download link.
            Commands.Click(panel.transform.Find("UiPanelHeader(Clone)/_optionsButtonRow/_optionsButton").gameObject);
            FrameLoop.Run(2);
            var url = OpenedUrl(Commands.Find(Popups + "_popupPrefabs_OptionsPopup(Clone)/Export/_buttonRow/_button"));
            using (var http = new HttpClient())
            using (var zip = new ZipArchive(new MemoryStream(http.GetByteArrayAsync(url).Result)))
            {
                // The zip must hold exactly the four shapefile parts named after the prospect;
                // sorting makes the entry order irrelevant.
                Assert.Equal(new[] { "Alder.dbf", "Alder.prj", "Alder.shp", "Alder.shx" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
                using var dbf = new StreamReader(zip.GetEntry("Alder.dbf").Open());
                // The attribute table must carry the object's content id.
                Assert.Contains(alder.ContentId.ToString(), dbf.ReadToEnd());
            }
            SelectionManager.Instance.ClearSelection();

            // Deletion goes through the layers modal: the source's row, found by its name, is
            // expanded, and then the menu of its Prospects layer offers Delete.
            UiManager.Instance.Canvases.MainCanvas.ModalsContainer.Open<LayersModal>();
            FrameLoop.Run(10);
            var row = "MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_LayersModal(Clone)/_layersLayout/_content/Export source/";
            Commands.Click(Commands.Find(row + "_expandButtonRow/_expandButton"));
            FrameLoop.Run(10);
            Commands.Click(Commands.Find(row + "_subContainer/Prospects/_menuButtonRow/_menuButton"));
            FrameLoop.Run(2);
            var delete = Popups + "_popupPrefabs_OptionsPopup(Clone)/Delete/_trigger";
            var warning = Popups + "_popupPrefabs_DeleteContentPopup(Clone)/";
            // Cancelled, the warning deletes nothing.
            Commands.Click(Commands.Find(delete));
            FrameLoop.Run(2);
            Commands.Click(Commands.Find(warning + "_cancelButtonRow/_cancelButton"));
            FrameLoop.Run(50);
            // After the cancel and 50 frames, the source still has its one layer.
            Assert.Single(source.SubLayers);
            Commands.Click(Commands.Find(delete));
            FrameLoop.Run(2);
            // This time the warning is confirmed.
            Commands.Click(Commands.Find(warning + "_deleteButtonRow/_deleteButton"));

            // What a restart loads: the data source without the layer, and no content of its objects.
            var store = MainScene.Started.Server.Store;
            var me = store.FindUser(MainScene.Email);
            // Single fails if the store holds no DataSource.json item for this source, or more
            // than one.
            JArray Stored() => (JArray)store.CosmosItems(me, c => c.ContentId == source.ContentId && c.FileName == "DataSource.json").Single().Document["SubLayers"];
            // Passes once the stored source lists no sublayers and the prospect's content is gone
            // from the store.
            Assert.True(FrameLoop.RunUntil(() => !Stored().Any() && store.GetContent(alder.ContentId) == null, 3000));
            // The deleted layer's prospects stay loaded in this session until the source is unloaded.
            source.UnloadAllData();
            FrameLoop.Run(100);
            UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();
        }
    }
}
