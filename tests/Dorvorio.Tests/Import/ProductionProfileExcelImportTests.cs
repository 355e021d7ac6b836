/*
 * Builds an NPOI workbook shaped like the profile template and loads it through
 * PortfolioManager.LoadProductionProfileFromPath. The workbook has a general-info sheet, one
 * Profil_1 sheet filled at fixed cells and an empty Profil_Total sheet. The test checks which cell
 * feeds which profile field. It also checks that a path to a file that does not exist yields a
 * null profile list with exactly one error instead of an exception. The FrameLoop collection keeps
 * it from running in parallel with the other tests in that collection.
 */
using System.IO;
using System.Threading.Tasks;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Shared.Models.Generic.Currency;
using Dorvorio.Shared.Models.ProductionProfiles;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Import
{
    /// <summary>
    /// Production profiles imported from the Excel template ("Profil_" sheets) through the
    /// portfolio manager.
    /// </summary>
    [Collection("FrameLoop")]
    public class ProductionProfileExcelImportTests
    {
        /// <summary>
        /// Writes one value at an A1-style address and creates the row when absent; strings are
        /// stored as text, and anything else is converted to a double.
        /// </summary>
        private static void Set(ISheet sheet, string address, object value)
        {
            var reference = new NPOI.SS.Util.CellReference(address);
            var row = sheet.GetRow(reference.Row) ?? sheet.CreateRow(reference.Row);
            var cell = row.CreateCell(reference.Col);
            if (value is string text) cell.SetCellValue(text);
            else cell.SetCellValue(System.Convert.ToDouble(value));
        }

        [Fact]
        public async Task ProfileSheetIsReadAndMissingFileGivesOneError()
        {
            var folder = Directory.CreateTempSubdirectory("dorvorio-profiles").FullName;
            // The frame loop is reset against a fresh folder before the Managers object and the
            // manager are created.
            FrameLoop.Reset(folder);
            new GameObject("Managers");
            var path = Path.Combine(folder, "profiles.xlsx");
            var workbook = new XSSFWorkbook();
            // D7 of the general-info sheet becomes the profile's ReferenceContentName.
            Set(workbook.CreateSheet("Generell info og kommentarer"), "D7", "PUD 2024");
            var sheet = workbook.CreateSheet("Profil_1");
            // H7, I7 and J7 give the name, resource class and project category; "RC 4" maps to
            // ResourceClass.Four and "F" to ProjectCategory.LinFuture.
            Set(sheet, "H7", "A");
            Set(sheet, "I7", "RC 4");
            Set(sheet, "J7", "F");
            // AT35 holds the currency text, and "Million USD" yields CurrencyUnit.Millions with
            // CurrencyCode.USD.
            Set(sheet, "AT35", "Million USD");
            // Years run down column H from row 39. 2025 has a value in O39 while 2026 has none,
            // and only 2025 appears in TimeValues.
            Set(sheet, "H39", 2025);
            Set(sheet, "O39", 1);
            Set(sheet, "H40", 2026);
            // Profil_Total exists in the workbook but is not returned as a profile; only Profil_1
            // is.
            workbook.CreateSheet("Profil_Total");
            using (var file = File.Create(path)) workbook.Write(file);
            var manager = new PortfolioManager();

            var (profiles, errors) = await manager.LoadProductionProfileFromPath(path);

            Assert.Empty(errors);
            var profile = Assert.IsType<ProductionProfile>(Assert.Single(profiles));
            Assert.Equal("A", profile.Name);
            Assert.Equal("Profil_1", profile.SheetName);
            Assert.Equal("PUD 2024", profile.ReferenceContentName);
            Assert.Equal(ResourceClass.Four, profile.ResourceClass);
            Assert.Equal(ProjectCategory.LinFuture, profile.ProjectCategory);
            Assert.Equal(CurrencyUnit.Millions, profile.CurrencyUnit);
            Assert.Equal(CurrencyCode.USD, profile.Currency);
            Assert.Equal(new[] { 2025 }, profile.ProductionValues.TimeValues);

            (profiles, errors) = await manager.LoadProductionProfileFromPath(Path.Combine(folder, "missing.xlsx"));

            // A missing file gives a null profile list and exactly one error message.
            Assert.Null(profiles);
            Assert.Single(errors);
        }
    }
}
