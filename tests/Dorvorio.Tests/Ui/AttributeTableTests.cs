/*
 * Puts three prospects into the user's store on the test server, loads them as one data source and
 * selects all three. It then opens them in the attribute table through the selection taskbar. The
 * table attributes are added to ContentManager by hand before the table opens, and they give the
 * table its columns. The test checks the columns, sorts by two headers, exports through the folder
 * dialog's preset answer and reads the Excel workbook back with NPOI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApiServer;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Player;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel;
using Dorvorio.Shared.Models.Internal.Table;
using Dorvorio.Tests.TestSupport;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The attribute table in the started program: three prospects of a layer of the user's,
    /// selected and put into the table from the selection taskbar, sorted and exported.
    /// </summary>
    [Collection("FrameLoop")]
    public class AttributeTableTests
    {
        private const string TableButton = "MainCanvasPrefab(Clone)/MainTaskbar/SelectionTaskbar/_selectionContainer/_openAttributeTableButtonRow/_openAttributeTableButton";

        [Fact]
        public void TheSelectionsTableButtonListsTheProspectsSortsThemAndExportsThem()
        {
            var server = MainScene.Started.Server;
            var store = server.Store;
            var me = store.FindUser(MainScene.Email);
            var ids = new List<Guid>();
            foreach (var (name, company, depth, x) in new[] { ("Alder", "Equinor", 120.5, 2.0), ("Birch", "Aker BP", 310.0, 2.6), ("Cedar", "Vaar", 85.0, 3.2) })
            {
                // Each outline is a rectangle 0.4 wide and 0.2 high starting at longitude x,
                // closed by repeating its first point. Alder starts at 2.0, Birch at 2.6 and Cedar
                // at 3.2, so the three never overlap.
                var feature = JObject.Parse($@"{{""type"":""Feature"",""geometry"":{{""type"":""Polygon"",""coordinates"":[[[{x},60],[{x + 0.4},60],[{x + 0.4},60.2],[{x},60.2],[{x},60]]]}},
                    ""properties"":{{""Name"":""{name}"",""Type"":1,""Play"":""Jurassic"",""ReportedByCompany"":""{company}"",""WaterDepthMeterMsl"":{depth}}}}}");
                // Derive stores the feature in the store for this user and returns it with a
                // ContentId; the source below lists these ids as its content.
                var drawing = SurfaceEndpoints.Derive(store, me, feature, "Prospect", "Prospect", "NpdProspect", ("", "", ""), p => (JObject)p.DeepClone());
                ids.Add(Guid.Parse((string)drawing["properties"]["ContentId"]));
            }
            var source = MainScene.Started.LoadSource("Table source", "Prospects", new DataTypeInfoDto("Prospect", "MapObject", "Prospect"), ids);
            DataSource loaded = null;
            Assert.True(FrameLoop.RunUntil(() => (loaded = Singleton<DataManager>.Instance.DataSources.FirstOrDefault(s => s.ContentId == source)) != null && loaded.PermissionLoader.HasPermissionsLoaded, 500));
            // Loading and drawing the layers creates the map objects; the wait allows 1000 frames
            // for all three to appear.
            loaded.LoadAndDrawData(loaded.SubLayers);
            MapObjectSubLayer layer = null;
            Assert.True(FrameLoop.RunUntil(() => (layer = Singleton<LayerManager>.Instance.SubLayers.OfType<MapObjectSubLayer>().FirstOrDefault(l => l.ContentId == loaded.SubLayers.Single().ContentId)) != null && layer.MapObjects.Count() == 3, 1000));
            // What the start loads from the TableAttributes items (ContentManager.GotTableAttributes).
            var attributes = store.CosmosItems(me, c => c.ContentType == "TableAttributes").Single(c => (string)c.Document["TableContentType"] == "Prospect" && (string)c.Document["TableDataType"] == "Prospect").Document.ToObject<TableAttributesContent>();
            // The stored item is for the Prospect content type. The copy is set to NpdProspect,
            // the content type given to Derive, before ContentManager gets it.
            attributes.TableContentType = "NpdProspect";
            ContentManager.Instance.TableAttributes.Add(attributes);
            SelectionManager.Instance.AddSelection(layer.MapObjects);
            FrameLoop.Run(2);
            Commands.Click(Commands.Find(TableButton));
            FrameLoop.Run(50);
            // A second press with the same selection adds no row twice.
            Commands.Click(Commands.Find(TableButton));
            FrameLoop.Run(50);
            var content = UnityEngine.Object.FindObjectOfType<DataTablePanelContent>();
            var table = content.AttributeTableContainer.GetComponentInChildren<MapObjectTableView>().Table;
            // Returns the text of each row's cell under the given header, top row first.
            string[] Column(string header) => table.rows.Select(r => r.cells.Single(c => c.column.header == header).text.text).ToArray();
            // A column per attribute of the tenant's prospects, Name first.
            Assert.Equal("Name", table._columns[0].header);
            Assert.Subset(table._columns.Select(c => c.header).ToHashSet(), new HashSet<string> { "ReportedByCompany", "WaterDepthMeterMsl" });
            // Rows start in load order: Alder, Birch, Cedar.
            Assert.Equal(new[] { "Equinor", "Aker BP", "Vaar" }, Column("ReportedByCompany"));

            Commands.Click(table.headerRow.cells.Single(c => c.column.header == "ReportedByCompany").text.gameObject);
            // A first click on a header sorts that column descending. By company the rows become
            // Cedar's, Alder's, then Birch's, and by Name they become Cedar, Birch, Alder.
            Assert.Equal(new[] { "Vaar", "Equinor", "Aker BP" }, Column("ReportedByCompany"));
            Commands.Click(table.headerRow.cells.Single(c => c.column.header == "Name").text.gameObject);
            Assert.Equal(new[] { "Cedar", "Birch", "Alder" }, Column("Name"));

            var folder = Directory.CreateTempSubdirectory("dorvorio-table").FullName;
            // The next folder dialog gets this folder as its answer, so the export writes its file
            // into it.
            FileBrowser.SetNextAnswer(folder);
            Commands.Click(content.ExportButton.gameObject);
            FrameLoop.Run(2);
            using var workbook = new XSSFWorkbook(Path.Combine(folder, "dorvorio_table_export.xlsx"));
            var sheet = workbook.GetSheet("Prospect_Sheet");
            var companyCell = sheet.GetRow(0).Cells.FindIndex(c => c.StringCellValue == "ReportedByCompany");
            var depthCell = sheet.GetRow(0).Cells.FindIndex(c => c.StringCellValue == "WaterDepthMeterMsl");
            // Row 0 holds the headers. Row 1 holds Alder, with its values written as text, so the
            // export keeps load order rather than the descending order on screen.
            Assert.Equal(new[] { "Alder", "Equinor", "120.5" }, new[] { 0, companyCell, depthCell }.Select(i => sheet.GetRow(1).GetCell(i).StringCellValue));
            Assert.Equal("Cedar", sheet.GetRow(3).GetCell(0).StringCellValue);
            // Row 4 is empty, so the export holds exactly the three prospects.
            Assert.Null(sheet.GetRow(4));
            SelectionManager.Instance.ClearSelection();
        }
    }
}
