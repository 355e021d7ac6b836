using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Dorvorio.Shared.Models.NPD.Prospect;

namespace Dorvorio.IO.NPD.Prospects
{
    /// <summary>
    /// Writes prospects into the NPD prospect form through ClosedXML, on the same fixed cells of
    /// the form's second worksheet as the IronXL exporter.
    /// </summary>
    public class ProspectExcelIoClosedXml : IProspectExcelIo
    {
        /// <summary>
        /// Each prospect gets its own copy of the template. A single prospect is written to the
        /// output path; several go beside it, one file each named after the prospect.
        /// </summary>
        public void ExportAsExcelFileStream(string outputPath, Stream excelTemplate, IEnumerable<INpdProspect> prospects)
        {
            var prospectArray = prospects.ToArray();
            foreach (var prospect in prospectArray)
            {
                if (excelTemplate.CanSeek) excelTemplate.Position = 0;
                using var workbook = new XLWorkbook(excelTemplate);
                SetCaseSheet(workbook.Worksheet(2), prospect);

                var path = prospectArray.Length == 1
                    ? outputPath
                    : Path.Combine(Path.GetDirectoryName(outputPath) ?? "", "discovery_and_prospect_data_" + CleanedName(prospect.Name) + ".xlsx");
                workbook.SaveAs(path);
            }
        }

        private static void SetCaseSheet(IXLWorksheet sheet, INpdProspect prospect)
        {
            // A NaN, a value not given, leaves the cell blank; ClosedXML takes no NaN.
            void Put(IXLCell cell, object value) => cell.Value = XLCellValue.FromObject(value is double.NaN ? null : value);
            void Set(string address, object value) => Put(sheet.Cell(address), value);

            Set("E2", prospect.Name);
            Set("G2", prospect.ProspectType.ToString());
            Set("C4", prospect.Case.ToString());
            Set("C5", prospect.CaseNumber);

            // A
            Set("C2", prospect.Block);
            Set("E4", prospect.ReportedByCompany);
            Set("G4", prospect.ReferenceDocument);
            Set("K4", prospect.AssessmentYear);
            Set("E5", prospect.StructuralElement);
            Set("G5", prospect.TypeOfTrap);
            Set("I5", prospect.WaterDepthMeterMsl);
            Set("K5", prospect.SeismicDatabase == SeismicDatabase.TwoDimensional ? "2D" : "3D");

            // B and C: main phase in D to G, associated phase in H to K, each low P90, base mode,
            // base mean, high P10
            void SetResources(int row, Phase main, Phase associated)
            {
                var values = new[] { main.LowP90, main.BaseMode, main.BaseMean, main.HighP10, associated.LowP90, associated.BaseMode, associated.BaseMean, associated.HighP10 };
                for (var i = 0; i < values.Length; i++)
                    Put(sheet.Cell(row, 4 + i), values[i]);
            }

            SetResources(8, prospect.InPlaceResources.OilMainPhase, prospect.InPlaceResources.OilAssociatedPhase);
            SetResources(9, prospect.InPlaceResources.GasMainPhase, prospect.InPlaceResources.GasAssociatedPhase);
            SetResources(10, prospect.RecoverableResources.OilMainPhase, prospect.RecoverableResources.OilAssociatedPhase);
            SetResources(11, prospect.RecoverableResources.GasMainPhase, prospect.RecoverableResources.GasAssociatedPhase);

            // D
            var reservoir = prospect.Reservoir;
            Set("C12", reservoir.ReservoirChronoFrom);
            Set("C13", reservoir.ReservoirChronoTo);
            Set("E12", reservoir.ReservoirLithoFrom);
            Set("E13", reservoir.ReservoirLithoTo);
            Set("G12", reservoir.SourceRockChronoPrimary);
            Set("G13", reservoir.SourceRockChronoSecondary);
            Set("I12", reservoir.SourceRockLithoPrimary);
            Set("I13", reservoir.SourceRockLithoSecondary);
            Set("K12", reservoir.SealChrono);
            Set("K13", reservoir.SealLitho);

            // E
            var probability = prospect.Probability;
            Set("C15", probability.TotalCase);
            Set("E15", probability.OilCase);
            Set("G15", probability.GasCase);
            Set("I15", probability.OilAndGasCase);
            Set("C16", probability.ReservoirP1);
            Set("E16", probability.TrapP2);
            Set("G16", probability.ChargeP3);
            Set("I16", probability.RetentionP4);

            // F: rows 18 to 34, low in C, base in D, high in E
            var p = prospect.Parameters;
            var parameters = new[]
            {
                p.DepthToTopOfProspect, p.AreaOfClosure, p.ReservoirThickness, p.HcColumnInProspect, p.GrossRockVol,
                p.NetGross, p.Porosity, p.Permeability, p.WaterSaturation, p.Bg, p.Bo, p.GorFreeGas, p.GorOil,
                p.RecovOilMain, p.RecovGasAss, p.RecovGasMain, p.RecovLiquidAss
            };
            for (var i = 0; i < parameters.Length; i++)
            {
                Put(sheet.Cell(18 + i, 3), parameters[i].Low);
                Put(sheet.Cell(18 + i, 4), parameters[i].Base);
                Put(sheet.Cell(18 + i, 5), parameters[i].High);
            }

            Set("C35", prospect.TemperatureTopRes);
            Set("C36", prospect.PressureTopRes);

            // G
            Set("F17", prospect.Comments);
        }

        /// <summary>
        /// Same rules as the other exporters: "/" and "?" are removed.
        /// </summary>
        private static string CleanedName(string name) => name.Replace("/", "").Replace("?", "");
    }
}
