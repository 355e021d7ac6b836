/*
 * Seeds a data source with one field and one discovery, then writes a workbook with two production
 * profiles and imports them. Each profile gets its own profile set and asset, and the test counts
 * the four uploads until they succeed. It then opens both assets in the portfolio view, saves them
 * as a scenario and reopens the view from the Views menu. There it loads the scenario and checks
 * the header and the plot's scale. It exports to Excel and reads the sums back, and finally
 * unloads the source and checks that the licence manager no longer references the assets.
 */
using System;
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Player;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using Dorvorio.Tests.TestSupport;
using NPOI.XSSF.UserModel;
using TMPro;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// Production profiles read from an Excel file onto a seeded field and discovery (a profile set
    /// each), opened in the portfolio view, saved as a scenario, loaded back through Views &gt;
    /// Portfolio view, its plot drawn from the profiles, and exported to Excel.
    /// </summary>
    [Collection("FrameLoop")]
    public class PortfolioViewTests
    {
        private const string Modal = "MainCanvasPrefab(Clone)/ModalsContainer/_modalsContainer/_prefabs_PortfolioViewModal(Clone)/";

        [Fact]
        public void ProfilesOpenedSavedAsAScenarioLoadedBackAndExported()
        {
            var main = MainScene.Started;
            var seed = Directory.CreateTempSubdirectory("dorvorio-portfolio").FullName;
            Guid source = Guid.NewGuid(), field = Guid.NewGuid(), discovery = Guid.NewGuid();
            // Both assets share one polygon; they differ only in content type, name and id, and
            // each goes in a file named after the asset.
            foreach (var (id, type, name) in new[] { (field, "NpdField", "ALPHA"), (discovery, "NpdDiscovery", "BETA") })
            {
                File.WriteAllText(Path.Combine(seed, name + ".json"), $@"{{""type"":""Feature"",""geometry"":{{""type"":""Polygon"",""coordinates"":[[[2,60],[3,60],[3,61],[2,60]]]}},
                    ""properties"":{{""ContentType"":""{type}"",""DataType"":""{type}"",""Name"":""{name}"",""ContentId"":""{id}""}}}}");
            }

            File.WriteAllText(Path.Combine(seed, "source.json"), $@"{{""ContentId"":""{source}"",""ContentType"":""DataSource"",""FileName"":""DataSource.json"",""Document"":{{""ContentId"":""{source}"",""Name"":""Assets"",""SubLayers"":[
                {{""ContentId"":""{Guid.NewGuid()}"",""Name"":""Fields"",""DataTypeInfoDto"":{{""Type"":""Field"",""Kind"":""MapObject"",""ContentType"":""NpdField""}},""LayerContent"":[""{field}""]}},
                {{""ContentId"":""{Guid.NewGuid()}"",""Name"":""Discoveries"",""DataTypeInfoDto"":{{""Type"":""Discovery"",""Kind"":""MapObject"",""ContentType"":""NpdDiscovery""}},""LayerContent"":[""{discovery}""]}}]}}}}");
            main.Server.Seed(seed);
            var content = Singleton<ContentManager>.Instance;
            Singleton<DataManager>.Instance.LoadDataSourceFromId(source);
            Assert.True(FrameLoop.RunUntil(() => content.FindMapObject(field) != null && content.FindMapObject(discovery) != null, 1000));

            // Oil base in column P, gas base in U (the template's low, base and high columns).
            var workbook = new XSSFWorkbook();
            foreach (var (sheetName, profile, oil) in new[] { ("Profil_1", "Alpha RNB", 2.0), ("Profil_2", "Beta RNB", 3.0) })
            {
                var sheet = workbook.CreateSheet(sheetName);
                // NPOI rows and cells are zero-based, so this writes the profile name to cell H7;
                // the unit text below goes to AT35.
                sheet.CreateRow(6).CreateCell(7).SetCellValue(profile);
                sheet.CreateRow(34).CreateCell(45).SetCellValue("Million NOK");
                // Row 39 holds one year of data: the year in H, oil in P and gas in U.
                var row = sheet.CreateRow(38);
                row.CreateCell(7).SetCellValue(2025);
                row.CreateCell(15).SetCellValue(oil);
                row.CreateCell(20).SetCellValue(1.0);
            }

            var path = Path.Combine(seed, "profiles.xlsx");
            using (var file = File.Create(path)) workbook.Write(file);
            var portfolio = DataManagerFactory.GetPortfolioManager();
            // Result blocks until the import finishes.
            var profiles = portfolio.LoadProductionProfileFromPath(path).Result.Profiles;
            var uploads = 0;
            // Pairs the read profiles in order with the field, then the discovery; Zip stops at
            // the shorter side.
            foreach (var (profile, asset) in profiles.Zip(new[] { field, discovery }))
            {
                var set = portfolio.CreateNewProfileSet(profile.Name + " set", "");
                // Each upload callback adds one on success only, so the count reaches 4 only when
                // both sets and both profiles upload successfully.
                portfolio.UploadProfileSet(set, (_, ok, _) => uploads += ok ? 1 : 0);
                profile.AssignAsset(content.FindMapObject(asset));
                profile.AssignProfileSet(set);
                portfolio.UploadProductionProfile(profile, (_, ok, _) => uploads += ok ? 1 : 0);
            }

            Assert.True(FrameLoop.RunUntil(() => uploads == 4, 1000));

            // A field's "Open in Portfolio view" item calls this; it is offered only for the data
            // types ProductionProfileImportUi.SupportedDataTypes lists.
            PortfolioViewModal.OpenAndLoad(content.FindMapObject(field), content.FindMapObject(discovery));
            // Gives the modal 100 frames to open and load both assets before its options are used.
            FrameLoop.Run(100);
            var modal = UiManager.Instance.Canvases.MainCanvas.ModalsContainer.GetModal<PortfolioViewModal>();
            // Single throws unless exactly one option has this label.
            modal.Options.OfType<LabeledAction>().Single(o => o.Label == "Save scenario").CallAction();
            Commands.Type(Commands.Find(Modal + "_overlay/_saveScenarioContainer/_nameInput/_inputFieldTmpRow/_inputFieldTmp"), "Two assets");
            Commands.Click(Commands.Find(Modal + "_overlay/_saveScenarioContainer/_saveScenarioButtonRow/_saveScenarioButton"));
            FrameLoop.Run(50);
            UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();

            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Views/_clickHandler"));
            FrameLoop.Run(2);
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Portfolio view/_buttonRow/_button"));
            FrameLoop.Run(50);
            // The reopened view lists saved scenarios as cards; exactly one must be present.
            var card = Assert.Single(Commands.Find(Modal + "_overlay").GetComponentsInChildren<ScenarioPreviewUi>());
            Assert.Equal("Two assets", card.transform.Find("_nameTextRow/_nameText").GetComponent<TMP_Text>().text);
            Commands.Click(card.transform.Find("_loadScenarioButtonRow/_loadScenarioButton").gameObject);
            FrameLoop.Run(100);
            // After loading, the header lists the scenario's asset names in order.
            Assert.Equal("ALPHA, BETA", modal.ModalHeader);
            // The production plot stacks the year's 7 million Sm³ o.e. (oil 2 + 3, gas 1 + 1), in thousand barrels a day.
            Assert.InRange(Commands.Find(Modal + "_mainPlotRenderer/_graph").GetComponent<WMG_Axis_Graph>().yAxis.AxisMaxValue, 120f, 121f);

            // The next folder prompt is answered with the seed folder, so the export is written
            // there.
            FileBrowser.SetNextAnswer(seed);
            modal.Options.OfType<LabeledAction>().Single(o => o.Label == "Export to Excel").CallAction();
            var export = Path.Combine(seed, "dorvorio_portfolio_view_export.xlsx");
            Assert.True(FrameLoop.RunUntil(() => File.Exists(export), 500));
            using var written = new XSSFWorkbook(export);
            // Reads column `column` of zero-based row 9 (the tenth row) of the named sheet as a
            // number.
            double Value(string sheet, int column) => written.GetSheet(sheet).GetRow(9).GetCell(column).NumericCellValue;
            // The summary's row gives the year, oil 2 + 3 = 5, gas 1 + 1 = 2 and the total 7.
            Assert.Equal((2025, 5, 2, 7), (Value("Summary", 0), Value("Summary", 2), Value("Summary", 7), Value("Summary", 9)));
            // Each profile gets its own sheet, numbered in order and named with the spaces in its
            // name replaced by underscores.
            Assert.Equal((2, 3), (Value("01_Alpha_RNB", 2), Value("02_Beta_RNB", 2)));

            // Unloading the source lets its field and discovery go: the licence manager holds them no more.
            var assets = new[] { content.FindMapObject(field), content.FindMapObject(discovery) };
            UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CloseModal();
            content.RemoveData(source);
            FrameLoop.Run(5);
            // With no handlers the event is null, and the null-conditional plus the empty array
            // treat that as an empty list; no remaining handler may target either asset.
            Assert.DoesNotContain(DataManagerFactory.GetJallatorLicenceManager().OnFieldDataLoaded?.GetInvocationList() ?? Array.Empty<Delegate>(), d => assets.Contains(d.Target));
        }
    }
}
