/*
 * Tests the prospect data modal against the in-process server store. A class fixture creates two
 * prospects through the prospect manager, adds them to the sublayer of a new data source, and
 * waits until both are drawn as map objects. Each test opens the modal through a map object's
 * "View and edit data" option and saves with the Save button. It then reads the result back from
 * the prospect's RawData.json in the store. Export and import go through the file browser with an
 * xlsx workbook whose second sheet holds the case values. The fixture is shared across the class,
 * so the tests see each other's saved edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ProspectData;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Tests.TestSupport;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// A prospect's "View and edit data" in the started program: the prospect modal loads the
    /// prospect from the backend, saves it back, exports it into the template and imports a file.
    /// </summary>
    [Collection("FrameLoop")]
    public class ProspectDataModalTests : IClassFixture<ProspectDataModalTests.TwoProspects>
    {
        /// <summary>
        /// Scene path of the modal instance; its fields are found by appending row and control
        /// names.
        /// </summary>
        private const string Modal = "MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_ProspectDataModal(Clone)/";
        /// <summary>
        /// The oil main phase low input, which the first test shows is saved as
        /// InPlaceResources.OilMainPhase.LowP90.
        /// </summary>
        private const string OilLow = Modal + "_case1Input/_inPlaceResourcesInput/OilMainPhase/LowRow/Low";

        /// <summary>Two prospects made through the ProspectManager and drawn in a layer of the user's.</summary>
        public sealed class TwoProspects
        {
            /// <summary>
            /// These are the drawn map objects, not the NpdProspect instances; the tests use their
            /// Name and ContentId.
            /// </summary>
            public readonly MapObject Oak;
            public readonly MapObject Pine;

            public TwoProspects()
            {
                var store = MainScene.Started.Server.Store;
                // Made on first use, it asks for the template link; that answers while the prospects are saved.
                UiManager.Instance.Modals.GetModal<ProspectDataModal>();
                var source = Guid.NewGuid();
                // The sublayer starts with an empty id list; the prospects are added to it later
                // with AddDataToSubLayer.
                var layer = new SubLayerDto(Guid.NewGuid(), "Prospects", "", new DataTypeInfoDto("Prospect", "MapObject", "Prospect"), null, new List<Guid>());
                store.EnsureContent(source, "DataSource", store.FindUser(MainScene.Email));
                // The data source record is stored as DataSource.json only after its content entry
                // exists for the signed-in user.
                store.PutCosmos(source, "DataSource.json", JObject.FromObject(new DataSourceDto(source, "Prospects", "", DateTime.UtcNow, new List<SubLayerDto> { layer })));
                Singleton<DataManager>.Instance.LoadDataSourceFromId(source);
                // The data source loads over later frames; the Single call afterwards needs
                // exactly one loaded source with this id.
                Assert.True(FrameLoop.RunUntil(() => Singleton<DataManager>.Instance.DataSources.Any(s => s.ContentId == source), 500));
                var dataSource = Singleton<DataManager>.Instance.DataSources.Single(s => s.ContentId == source);
                // The cast throws if the sublayer does not implement IEditableSublayer.
                var subLayer = (IEditableSublayer)dataSource.SubLayers.Single();

                // Longitudes 2 and 4 keep the two outlines apart: Oak spans longitude 2 to 3, Pine
                // spans 4 to 5, and both span latitude 60 to 61.
                var oak = New("Oak", 2, "7/11");
                var pine = New("Pine", 4, "34/10");
                dataSource.AddDataToSubLayer(subLayer, new[] { oak.ContentId, pine.ContentId }, true);
                dataSource.LoadAndDrawData(new[] { subLayer });
                // Only Pine is waited on; Oak is looked up right after, so it must be drawn by
                // then as well.
                Assert.True(FrameLoop.RunUntil(() => ContentManager.Instance.FindMapObject(pine.ContentId) != null, 500));
                Oak = ContentManager.Instance.FindMapObject(oak.ContentId);
                Pine = ContentManager.Instance.FindMapObject(pine.ContentId);
            }

            private static NpdProspect New(string name, double lon, string block)
            {
                // Positions are given as latitude and longitude, and the last point repeats the
                // first to close the ring. The result is a triangle.
                var outline = new[] { new Position(60, lon), new Position(60, lon + 1), new Position(61, lon + 1), new Position(60, lon) };
                var prospect = new NpdProspect(name, Guid.NewGuid(), ProspectType.Prospect, HydrocarbonCase.Oil, "Play", new Polygon(new List<LineString> { new LineString(outline) }))
                {
                    // The NaN water depth gives the prospect a value with nothing in it, for the
                    // export test's blank-cell check.
                    Block = block, ReportedByCompany = "Acme", WaterDepthMeterMsl = double.NaN
                };
                // This 4.5 is the value the export test reads back from cell D8.
                prospect.InPlaceResources.OilMainPhase.LowP90 = 4.5;
                var saved = false;
                // The callback's second argument reports whether the save succeeded; if it never
                // becomes true, the wait below fails when its limit runs out.
                DataManagerFactory.GetProspectManager().AddProspect(prospect, (f, success) => saved = success);
                Assert.True(FrameLoop.RunUntil(() => saved, 500));
                return prospect;
            }
        }

        private readonly TwoProspects _prospects;

        /// <summary>
        /// xUnit builds the fixture once for the class and passes that same instance to every test.
        /// </summary>
        public ProspectDataModalTests(TwoProspects prospects) => _prospects = prospects;

        /// <summary>The prospect's menu row, once its layer's permissions have added it; the modal then loads the prospect.</summary>
        private static void Open(MapObject prospect)
        {
            // The option is only added once the layer's permissions are applied, so the test waits
            // for it before invoking it.
            Assert.True(FrameLoop.RunUntil(() => prospect.AllOptions.Any(o => o.Label == "View and edit data"), 500));
            ((LabeledAction)prospect.AllOptions.First(o => o.Label == "View and edit data")).CallAction();
            // The modal counts as loaded once its name field shows the prospect's name.
            Assert.True(FrameLoop.RunUntil(() => Commands.Find(Modal + "_nameInput/_inputFieldTmpRow/_inputFieldTmp").GetComponent<TMP_InputField>().text == prospect.Name.Value, 500));
            // Two more frames let the remaining fields fill after the name.
            FrameLoop.Run(2);
        }

        private static void Save()
        {
            var saved = false;
            // The handler is assigned, not added, so any handler from an earlier save is replaced
            // before the click.
            UiManager.Instance.Modals.GetModal<ProspectDataModal>().OnProspectDataSaved = () => saved = true;
            Commands.Click(Commands.Find(Modal + "_saveButtonRow/_saveButton"));
            Assert.True(FrameLoop.RunUntil(() => saved, 500));
        }

        /// <summary>
        /// Parses the prospect's RawData.json from the store and returns its "properties" object,
        /// which holds the saved fields.
        /// </summary>
        private static JToken Saved(MapObject prospect) =>
            JObject.Parse(Encoding.UTF8.GetString(MainScene.Started.Server.Store.GetFile(prospect.ContentId, "RawData.json")))["properties"];

        [Fact]
        public void AnEditIsSavedToTheBackendWithTheBlockAndCompanyTheCaseInputDoesNotShowAndLoadsBack()
        {
            Open(_prospects.Pine);
            // The value is typed as "12.5", but after reopening the field shows "12.50", so
            // loading formats it with two decimals.
            Commands.Type(Commands.Find(OilLow), "12.5");
            Save();

            var saved = Saved(_prospects.Pine);
            Assert.Equal(12.5, (double)saved["InPlaceResources"]["OilMainPhase"]["LowP90"]);
            // Block and company are not on the case input, yet the save must keep the values the
            // prospect was created with.
            Assert.Equal("34/10", (string)saved["Block"]);
            Assert.Equal("Acme", (string)saved["ReportedByCompany"]);

            Open(_prospects.Pine);
            Assert.Equal("12.50", Commands.Find(OilLow).GetComponent<TMP_InputField>().text);
        }

        [Fact]
        public void ExportWritesTheProspectIntoTheTemplatesCaseSheetLeavingAMissingValueBlank()
        {
            var folder = Directory.CreateTempSubdirectory("dorvorio-prospect").FullName;
            Open(_prospects.Oak);
            FileBrowser.SetNextAnswer(folder);
            Commands.Click(Commands.Find(Modal + "_exportButtonRow/_exportButton"));
            // The export writes "dorvorio_<prospect name>_export.xlsx" into the chosen folder.
            var path = Path.Combine(folder, "dorvorio_Oak_export.xlsx");
            Assert.True(FrameLoop.RunUntil(() => File.Exists(path), 500));

            // ClosedXML numbers worksheets from 1, so this is the second sheet, the case sheet. E2
            // holds the name, C2 the block and D8 the oil low value.
            var sheet = new XLWorkbook(path).Worksheet(2);
            Assert.Equal("Oak", sheet.Cell("E2").GetString());
            Assert.Equal("7/11", sheet.Cell("C2").GetString());
            Assert.Equal(4.5, sheet.Cell("D8").GetDouble());
            Assert.True(sheet.Cell("I5").IsEmpty());
        }

        [Fact]
        public void AFileImportedIntoEachOfTwoProspectsIsSavedWithItsValues()
        {
            // Each prospect gets its own file, with a different block and low value, so a value
            // leaking from one import into the other would fail the check.
            foreach (var (prospect, block, low) in new[] { (_prospects.Oak, "2/4", 3.25), (_prospects.Pine, "25/8", 21.0) })
            {
                var path = Path.Combine(Directory.CreateTempSubdirectory("dorvorio-prospect").FullName, prospect.Name.Value + ".xlsx");
                using (var workbook = new XLWorkbook())
                {
                    // The first sheet is left empty; the import reads the second sheet, using the
                    // same cells the export writes. E4 carries the company.
                    workbook.AddWorksheet("Prospect");
                    var sheet = workbook.AddWorksheet("Case");
                    sheet.Cell("E2").Value = prospect.Name.Value;
                    sheet.Cell("C2").Value = block;
                    sheet.Cell("E4").Value = "Nordic Oil";
                    sheet.Cell("D8").Value = low;
                    workbook.SaveAs(path);
                }

                Open(prospect);
                FileBrowser.SetNextAnswer(path);
                Commands.Click(Commands.Find(Modal + "_importButtonRow/_importButton"));
                // Two frames let the imported values reach the modal's fields before Save collects
                // them.
                FrameLoop.Run(2);
                Save();

                var saved = Saved(prospect);
                Assert.Equal(block, (string)saved["Block"]);
                Assert.Equal("Nordic Oil", (string)saved["ReportedByCompany"]);
                Assert.Equal(low, (double)saved["InPlaceResources"]["OilMainPhase"]["LowP90"]);
            }
        }
    }
}
