/*
 * Moves one prospect case between a single-sheet Excel layout and the prospect model, using IronXL
 * cell addresses. Import loads a workbook from a file path and reads its second worksheet, cell by
 * cell, into a Case through ParseCase. It then wraps a few of the case's headline values in a new
 * NpdProspect. Export reloads a template workbook once for each prospect, lets SetCaseSheet write
 * every field into the second worksheet at the addresses ParseCase reads, and saves one file per
 * prospect under a name built by CleanedName. The byte-array import and the stream-based export
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Shared.Models.NPD.Prospect;
using IronXL;

namespace Dorvorio.IO.NPD.Prospects
{
    /// <summary>
    /// Import and export share one cell map, with every field at a fixed address on the sheet at
    /// index 1. Moving a field means changing ParseCase and SetCaseSheet together; otherwise files
    /// written here no longer read back into the same properties.
    /// </summary>
    public class ProspectExcelIoIronXl : IProspectExcelIo
    {
        /// <summary>
        /// The returned NpdProspect is built from five values: the parsed case's name, prospect
        /// type, hydrocarbon case and play, plus a new Guid. Every other value ParseCase reads
        /// stays on the Case object.
        /// </summary>
        public INpdProspect ImportProspect(string filePath)
        {
            // Load Excel file
            WorkBook workBook = WorkBook.Load(filePath);

            // WorkSheets is indexed from zero, so index 1 is the workbook's second sheet, the same
            // one the export writes.
            WorkSheet workSheet = workBook.WorkSheets[1];

            // Case
            Dorvorio.Shared.Models.NPD.Prospect.Case prospectCase = ParseCase(workSheet);

            // A fresh Guid is drawn on every call, so importing the same file twice gives two
            // prospects with different ids.
            return new NpdProspect(prospectCase.Name, Guid.NewGuid(), 
                prospectCase.ProspectType, prospectCase.HcCase, prospectCase.Play);
        }

        /// <summary>
        /// Reads the case sheet in blocks A to G, mirroring SetCaseSheet: header fields, the
        /// in-place and recoverable volume grids, reservoir strings, probabilities, the
        /// low/base/high parameter table, and last the comment. Each read goes through one of
        /// IronXL's typed accessors (StringValue, IntValue or DoubleValue), chosen per cell by the
        /// target property's type.
        /// </summary>
        Case ParseCase(WorkSheet sheet)
        {
            // Row 2 holds the block in C2, the case name in E2 and the prospect type in G2.
            string caseName = sheet["E2"].StringValue;
            // Matching ignores case; a blank or unknown name gives NotSet, as in the FlexReader import.
            ProspectType prospectType = Enum.TryParse(sheet["G2"].StringValue, true, out ProspectType type) ? type : ProspectType.NotSet;
            // C4 is parsed the same way as G2, falling back to HydrocarbonCase.NotSet. It holds
            // the enum name that SetCaseSheet writes from prospectCase.Case.
            HydrocarbonCase hydrocarbonCase =
                Enum.TryParse(sheet["C4"].StringValue, true, out HydrocarbonCase hcCase) ? hcCase : HydrocarbonCase.NotSet;
            // C5 is read as an integer and becomes the last constructor argument.
            int caseNumber = sheet["C5"].IntValue;

            // The constant "Not Set" fills the constructor's fourth argument; no cell read here
            // supplies it.
            Case prospectCase = new(caseName, prospectType, hydrocarbonCase, "Not Set", caseNumber);
            // Called before the block assignments below, which all write through InPlaceResources,
            // RecoverableResources, Reservoir, Probability and Parameters on this object.
            prospectCase.EnsureSections();

            // A
            prospectCase.ReportedByCompany = sheet["E4"].StringValue;
            // The block comes from row 2. The rest of block A lives in rows 4 and 5: company,
            // reference document, assessment year, structural element, trap type, water depth and
            // seismic database.
            prospectCase.Block = sheet["C2"].StringValue;
            prospectCase.ReferenceDocument = sheet["G4"].StringValue;
            prospectCase.AssessmentYear = sheet["K4"].IntValue;
            prospectCase.StructuralElement = sheet["E5"].StringValue;
            prospectCase.TypeOfTrap = sheet["G5"].StringValue;
            prospectCase.WaterDepthMeterMsl = sheet["I5"].DoubleValue;
            string seismicDatabase = sheet["K5"].StringValue;
            // Only the exact text "2D" maps to Seismic2D. The comparison is ordinal and
            // case-sensitive, so "2d", a blank cell or any other text becomes Seismic3D.
            // SetCaseSheet writes only "2D" or "3D", so its output reads back unchanged.
            prospectCase.SeismicDatabase =
                seismicDatabase.Equals("2D") ? SeismicDatabase.Seismic2D : SeismicDatabase.Seismic3D;

            // B
            prospectCase.InPlaceResources.OilMainPhase.LowP90 = sheet["D8"].DoubleValue;
            // Block B is a grid with oil in row 8 and gas in row 9. Columns D to G hold the main
            // phase and H to K the associated phase, each as low P90, base mode, base mean and
            // high P10. For example, the gas associated-phase base mean is J9.
            prospectCase.InPlaceResources.OilMainPhase.BaseMode = sheet["E8"].DoubleValue;
            prospectCase.InPlaceResources.OilMainPhase.BaseMean = sheet["F8"].DoubleValue;
            prospectCase.InPlaceResources.OilMainPhase.HighP10 = sheet["G8"].DoubleValue;
            prospectCase.InPlaceResources.GasMainPhase.LowP90 = sheet["D9"].DoubleValue;
            prospectCase.InPlaceResources.GasMainPhase.BaseMode = sheet["E9"].DoubleValue;
            prospectCase.InPlaceResources.GasMainPhase.BaseMean = sheet["F9"].DoubleValue;
            prospectCase.InPlaceResources.GasMainPhase.HighP10 = sheet["G9"].DoubleValue;
            prospectCase.InPlaceResources.OilAssociatedPhase.LowP90 = sheet["H8"].DoubleValue;
            prospectCase.InPlaceResources.OilAssociatedPhase.BaseMode = sheet["I8"].DoubleValue;
            prospectCase.InPlaceResources.OilAssociatedPhase.BaseMean = sheet["J8"].DoubleValue;
            prospectCase.InPlaceResources.OilAssociatedPhase.HighP10 = sheet["K8"].DoubleValue;
            prospectCase.InPlaceResources.GasAssociatedPhase.LowP90 = sheet["H9"].DoubleValue;
            prospectCase.InPlaceResources.GasAssociatedPhase.BaseMode = sheet["I9"].DoubleValue;
            prospectCase.InPlaceResources.GasAssociatedPhase.BaseMean = sheet["J9"].DoubleValue;
            prospectCase.InPlaceResources.GasAssociatedPhase.HighP10 = sheet["K9"].DoubleValue;

            // C
            prospectCase.RecoverableResources.OilMainPhase.LowP90 = sheet["D10"].DoubleValue;
            // Block C repeats block B's layout two rows lower for recoverable volumes, with oil in
            // row 10 and gas in row 11, so the oil main-phase low P90 is D10.
            prospectCase.RecoverableResources.OilMainPhase.BaseMode = sheet["E10"].DoubleValue;
            prospectCase.RecoverableResources.OilMainPhase.BaseMean = sheet["F10"].DoubleValue;
            prospectCase.RecoverableResources.OilMainPhase.HighP10 = sheet["G10"].DoubleValue;
            prospectCase.RecoverableResources.GasMainPhase.LowP90 = sheet["D11"].DoubleValue;
            prospectCase.RecoverableResources.GasMainPhase.BaseMode = sheet["E11"].DoubleValue;
            prospectCase.RecoverableResources.GasMainPhase.BaseMean = sheet["F11"].DoubleValue;
            prospectCase.RecoverableResources.GasMainPhase.HighP10 = sheet["G11"].DoubleValue;
            prospectCase.RecoverableResources.OilAssociatedPhase.LowP90 = sheet["H10"].DoubleValue;
            prospectCase.RecoverableResources.OilAssociatedPhase.BaseMode = sheet["I10"].DoubleValue;
            prospectCase.RecoverableResources.OilAssociatedPhase.BaseMean = sheet["J10"].DoubleValue;
            prospectCase.RecoverableResources.OilAssociatedPhase.HighP10 = sheet["K10"].DoubleValue;
            prospectCase.RecoverableResources.GasAssociatedPhase.LowP90 = sheet["H11"].DoubleValue;
            prospectCase.RecoverableResources.GasAssociatedPhase.BaseMode = sheet["I11"].DoubleValue;
            prospectCase.RecoverableResources.GasAssociatedPhase.BaseMean = sheet["J11"].DoubleValue;
            prospectCase.RecoverableResources.GasAssociatedPhase.HighP10 = sheet["K11"].DoubleValue;

            // D
            prospectCase.Reservoir.ReservoirChronoFrom = sheet["C12"].StringValue;
            prospectCase.Reservoir.ReservoirChronoTo = sheet["C13"].StringValue;
            prospectCase.Reservoir.ReservoirLithoFrom = sheet["E12"].StringValue;
            prospectCase.Reservoir.ReservoirLithoTo = sheet["E13"].StringValue;
            prospectCase.Reservoir.SourceRockChronoPrimary = sheet["G12"].StringValue;
            prospectCase.Reservoir.SourceRockChronoSecondary = sheet["G13"].StringValue;
            prospectCase.Reservoir.SourceRockLithoPrimary = sheet["I12"].StringValue;
            prospectCase.Reservoir.SourceRockLithoSecondary = sheet["I13"].StringValue;
            prospectCase.Reservoir.SealChrono = sheet["K12"].StringValue;
            prospectCase.Reservoir.SealLitho = sheet["K13"].StringValue;

            // E
            prospectCase.Probability.TotalCase = sheet["C15"].DoubleValue;
            // Block E uses columns C, E, G and I. Row 15 holds the total, oil, gas and oil-and-gas
            // case probabilities; row 16 holds the four factors P1 to P4.
            prospectCase.Probability.OilCase = sheet["E15"].DoubleValue;
            prospectCase.Probability.GasCase = sheet["G15"].DoubleValue;
            prospectCase.Probability.OilAndGasCase = sheet["I15"].DoubleValue;
            prospectCase.Probability.ReservoirP1 = sheet["C16"].DoubleValue;
            prospectCase.Probability.TrapP2 = sheet["E16"].DoubleValue;
            prospectCase.Probability.ChargeP3 = sheet["G16"].DoubleValue;
            prospectCase.Probability.RetentionP4 = sheet["I16"].DoubleValue;

            // F
            prospectCase.Parameters.DepthToTopOfProspect.Low = sheet["C18"].DoubleValue;
            // Block F is a table of 17 parameters in rows 18 to 34, read column by column: C gives
            // Low, D gives Base and E gives High. A parameter's three values share one row, for
            // example porosity in C24, D24 and E24.
            prospectCase.Parameters.AreaOfClosure.Low = sheet["C19"].DoubleValue;
            prospectCase.Parameters.ReservoirThickness.Low = sheet["C20"].DoubleValue;
            prospectCase.Parameters.HcColumnInProspect.Low = sheet["C21"].DoubleValue;
            prospectCase.Parameters.GrossRockVol.Low = sheet["C22"].DoubleValue;
            prospectCase.Parameters.NetGross.Low = sheet["C23"].DoubleValue;
            prospectCase.Parameters.Porosity.Low = sheet["C24"].DoubleValue;
            prospectCase.Parameters.Permeability.Low = sheet["C25"].DoubleValue;
            prospectCase.Parameters.WaterSaturation.Low = sheet["C26"].DoubleValue;
            prospectCase.Parameters.Bg.Low = sheet["C27"].DoubleValue;
            prospectCase.Parameters.Bo.Low = sheet["C28"].DoubleValue;
            prospectCase.Parameters.GorFreeGas.Low = sheet["C29"].DoubleValue;
            prospectCase.Parameters.GorOil.Low = sheet["C30"].DoubleValue;
            prospectCase.Parameters.RecovOilMain.Low = sheet["C31"].DoubleValue;
            prospectCase.Parameters.RecovGasAss.Low = sheet["C32"].DoubleValue;
            prospectCase.Parameters.RecovGasMain.Low = sheet["C33"].DoubleValue;
            prospectCase.Parameters.RecovLiquidAss.Low = sheet["C34"].DoubleValue;
            // The Base column starts here, in the same row order as the Low column above.
            prospectCase.Parameters.DepthToTopOfProspect.Base = sheet["D18"].DoubleValue;
            prospectCase.Parameters.AreaOfClosure.Base = sheet["D19"].DoubleValue;
            prospectCase.Parameters.ReservoirThickness.Base = sheet["D20"].DoubleValue;
            prospectCase.Parameters.HcColumnInProspect.Base = sheet["D21"].DoubleValue;
            prospectCase.Parameters.GrossRockVol.Base = sheet["D22"].DoubleValue;
            prospectCase.Parameters.NetGross.Base = sheet["D23"].DoubleValue;
            prospectCase.Parameters.Porosity.Base = sheet["D24"].DoubleValue;
            prospectCase.Parameters.Permeability.Base = sheet["D25"].DoubleValue;
            prospectCase.Parameters.WaterSaturation.Base = sheet["D26"].DoubleValue;
            prospectCase.Parameters.Bg.Base = sheet["D27"].DoubleValue;
            prospectCase.Parameters.Bo.Base = sheet["D28"].DoubleValue;
            prospectCase.Parameters.GorFreeGas.Base = sheet["D29"].DoubleValue;
            prospectCase.Parameters.GorOil.Base = sheet["D30"].DoubleValue;
            prospectCase.Parameters.RecovOilMain.Base = sheet["D31"].DoubleValue;
            prospectCase.Parameters.RecovGasAss.Base = sheet["D32"].DoubleValue;
            prospectCase.Parameters.RecovGasMain.Base = sheet["D33"].DoubleValue;
            prospectCase.Parameters.RecovLiquidAss.Base = sheet["D34"].DoubleValue;
            // The High column follows, again in the same row order.
            prospectCase.Parameters.DepthToTopOfProspect.High = sheet["E18"].DoubleValue;
            prospectCase.Parameters.AreaOfClosure.High = sheet["E19"].DoubleValue;
            prospectCase.Parameters.ReservoirThickness.High = sheet["E20"].DoubleValue;
            prospectCase.Parameters.HcColumnInProspect.High = sheet["E21"].DoubleValue;
            prospectCase.Parameters.GrossRockVol.High = sheet["E22"].DoubleValue;
            prospectCase.Parameters.NetGross.High = sheet["E23"].DoubleValue;
            prospectCase.Parameters.Porosity.High = sheet["E24"].DoubleValue;
            prospectCase.Parameters.Permeability.High = sheet["E25"].DoubleValue;
            prospectCase.Parameters.WaterSaturation.High = sheet["E26"].DoubleValue;
            prospectCase.Parameters.Bg.High = sheet["E27"].DoubleValue;
            prospectCase.Parameters.Bo.High = sheet["E28"].DoubleValue;
            prospectCase.Parameters.GorFreeGas.High = sheet["E29"].DoubleValue;
            prospectCase.Parameters.GorOil.High = sheet["E30"].DoubleValue;
            prospectCase.Parameters.RecovOilMain.High = sheet["E31"].DoubleValue;
            prospectCase.Parameters.RecovGasAss.High = sheet["E32"].DoubleValue;
            prospectCase.Parameters.RecovGasMain.High = sheet["E33"].DoubleValue;
            prospectCase.Parameters.RecovLiquidAss.High = sheet["E34"].DoubleValue;
            // Temperature and pressure at the top of the reservoir sit below the table in the
            // single cells C35 and C36, with no low/base/high split.
            prospectCase.TemperatureTopRes = sheet["C35"].DoubleValue;
            prospectCase.PressureTopRes = sheet["C36"].DoubleValue;

            // G
            prospectCase.AppendComment(sheet["F17"].StringValue);

            // Just before this return, the F17 text is passed to AppendComment rather than
            // assigned directly.
            return prospectCase;
        }

        /// <summary>
        /// Byte-array input is rejected; of the two import overloads, only the file-path one reads
        /// data in this class.
        /// </summary>
        public INpdProspect ImportProspect(byte[] source)
        {
            throw new NotSupportedException("Importing a prospect from a byte array is not supported.");
        }

        /// <summary>
        /// Writes one workbook per prospect into the directory given by path; an empty sequence
        /// writes nothing. The template comes from the fixed path in the constant below, not from a
        /// parameter.
        /// </summary>
        public void ExportAsExcelFile(string path, IEnumerable<INpdProspect> prospects)
        {
            const string templatePath = "E:/Users/example_user/Downloads/NPD-prospect_template.xlsx";

            foreach (INpdProspect prospectCase in prospects)
            {
                // The template is reloaded inside the loop, so each output starts from the
                // template's own contents rather than from the previous prospect's values.
                WorkBook workBook = WorkBook.LoadExcel(templatePath);
                // This is the same sheet index the import reads from.
                WorkSheet workSheet = workBook.WorkSheets[1];

                // Case sheet
                SetCaseSheet(workSheet, prospectCase);

                // The file name joins path, "/", a fixed prefix and the cleaned prospect name. For
                // example, path "out" and name "25/11-A?" give
                // "out/discovery_and_prospect_data_2511-A.xlsx". Prospects whose cleaned names are
                // equal map to the same file path, and a null Name throws inside CleanedName.
                workBook.SaveAs(path + "/discovery_and_prospect_data_" + CleanedName(prospectCase.Name) + ".xlsx");
            }
        }

        /// <summary>
        /// The stream-based export is rejected in this class.
        /// </summary>
        public void ExportAsExcelFileStream(string outputPath, System.IO.Stream excelTemplate,
            IEnumerable<INpdProspect> prospects)
        {
            throw new NotSupportedException("Exporting from a template stream is not supported.");
        }

        /// <summary>
        /// Writes each field back at the address ParseCase reads it from, block by block. The
        /// prospect's play and id are not written to any cell.
        /// </summary>
        void SetCaseSheet(WorkSheet sheet, INpdProspect prospectCase)
        {
            sheet["E2"].StringValue = prospectCase.Name;
            // Writes enum names, which ParseCase turns back with Enum.TryParse.
            sheet["G2"].StringValue = prospectCase.ProspectType.ToString();
            // The hydrocarbon case is written from the Case property as its enum name, which
            // ParseCase reads back from C4.
            sheet["C4"].StringValue = prospectCase.Case.ToString();
            // C5 is written as an integer, matching the IntValue read on import.
            sheet["C5"].IntValue = prospectCase.CaseNumber;

            // A
            sheet["E4"].StringValue = prospectCase.ReportedByCompany;
            // Block A header values go to rows 2, 4 and 5, at the same addresses the import reads.
            sheet["I5"].DoubleValue = prospectCase.WaterDepthMeterMsl;
            sheet["C2"].StringValue = prospectCase.Block;
            sheet["G4"].StringValue = prospectCase.ReferenceDocument;
            sheet["K4"].IntValue = prospectCase.AssessmentYear;
            sheet["E5"].StringValue = prospectCase.StructuralElement;
            sheet["G5"].StringValue = prospectCase.TypeOfTrap;
            sheet["I5"].DoubleValue = prospectCase.WaterDepthMeterMsl;
            // Every SeismicDatabase value other than Seismic2D is written as "3D", which the
            // import then reads back as Seismic3D.
            sheet["K5"].StringValue = prospectCase.SeismicDatabase == SeismicDatabase.Seismic2D ? "2D" : "3D";

            // B
            sheet["D8"].DoubleValue = prospectCase.InPlaceResources.OilMainPhase.LowP90;
            // Blocks B and C use the import's grid of oil and gas rows by main and associated
            // column groups: rows 8 and 9 for in-place volumes, rows 10 and 11 for recoverable
            // ones.
            sheet["E8"].DoubleValue = prospectCase.InPlaceResources.OilMainPhase.BaseMode;
            sheet["F8"].DoubleValue = prospectCase.InPlaceResources.OilMainPhase.BaseMean;
            sheet["G8"].DoubleValue = prospectCase.InPlaceResources.OilMainPhase.HighP10;
            sheet["D9"].DoubleValue = prospectCase.InPlaceResources.GasMainPhase.LowP90;
            sheet["E9"].DoubleValue = prospectCase.InPlaceResources.GasMainPhase.BaseMode;
            sheet["F9"].DoubleValue = prospectCase.InPlaceResources.GasMainPhase.BaseMean;
            sheet["G9"].DoubleValue = prospectCase.InPlaceResources.GasMainPhase.HighP10;
            sheet["H8"].DoubleValue = prospectCase.InPlaceResources.OilAssociatedPhase.LowP90;
            sheet["I8"].DoubleValue = prospectCase.InPlaceResources.OilAssociatedPhase.BaseMode;
            sheet["J8"].DoubleValue = prospectCase.InPlaceResources.OilAssociatedPhase.BaseMean;
            sheet["K8"].DoubleValue = prospectCase.InPlaceResources.OilAssociatedPhase.HighP10;
            sheet["H9"].DoubleValue = prospectCase.InPlaceResources.GasAssociatedPhase.LowP90;
            sheet["I9"].DoubleValue = prospectCase.InPlaceResources.GasAssociatedPhase.BaseMode;
            sheet["J9"].DoubleValue = prospectCase.InPlaceResources.GasAssociatedPhase.BaseMean;
            sheet["K9"].DoubleValue = prospectCase.InPlaceResources.GasAssociatedPhase.HighP10;

            // C
            sheet["D10"].DoubleValue = prospectCase.RecoverableResources.OilMainPhase.LowP90;
            sheet["E10"].DoubleValue = prospectCase.RecoverableResources.OilMainPhase.BaseMode;
            sheet["F10"].DoubleValue = prospectCase.RecoverableResources.OilMainPhase.BaseMean;
            sheet["G10"].DoubleValue = prospectCase.RecoverableResources.OilMainPhase.HighP10;
            sheet["D11"].DoubleValue = prospectCase.RecoverableResources.GasMainPhase.LowP90;
            sheet["E11"].DoubleValue = prospectCase.RecoverableResources.GasMainPhase.BaseMode;
            sheet["F11"].DoubleValue = prospectCase.RecoverableResources.GasMainPhase.BaseMean;
            sheet["G11"].DoubleValue = prospectCase.RecoverableResources.GasMainPhase.HighP10;
            sheet["H10"].DoubleValue = prospectCase.RecoverableResources.OilAssociatedPhase.LowP90;
            sheet["I10"].DoubleValue = prospectCase.RecoverableResources.OilAssociatedPhase.BaseMode;
            sheet["J10"].DoubleValue = prospectCase.RecoverableResources.OilAssociatedPhase.BaseMean;
            sheet["K10"].DoubleValue = prospectCase.RecoverableResources.OilAssociatedPhase.HighP10;
            sheet["H11"].DoubleValue = prospectCase.RecoverableResources.GasAssociatedPhase.LowP90;
            sheet["I11"].DoubleValue = prospectCase.RecoverableResources.GasAssociatedPhase.BaseMode;
            sheet["J11"].DoubleValue = prospectCase.RecoverableResources.GasAssociatedPhase.BaseMean;
            sheet["K11"].DoubleValue = prospectCase.RecoverableResources.GasAssociatedPhase.HighP10;

            // D
            sheet["C12"].StringValue = prospectCase.Reservoir.ReservoirChronoFrom;
            sheet["C13"].StringValue = prospectCase.Reservoir.ReservoirChronoTo;
            sheet["E12"].StringValue = prospectCase.Reservoir.ReservoirLithoFrom;
            sheet["E13"].StringValue = prospectCase.Reservoir.ReservoirLithoTo;
            sheet["G12"].StringValue = prospectCase.Reservoir.SourceRockChronoPrimary;
            sheet["G13"].StringValue = prospectCase.Reservoir.SourceRockChronoSecondary;
            sheet["I12"].StringValue = prospectCase.Reservoir.SourceRockLithoPrimary;
            sheet["I13"].StringValue = prospectCase.Reservoir.SourceRockLithoSecondary;
            sheet["K12"].StringValue = prospectCase.Reservoir.SealChrono;
            sheet["K13"].StringValue = prospectCase.Reservoir.SealLitho;


            // E
            sheet["C15"].DoubleValue = prospectCase.Probability.TotalCase;
            // Probabilities go to row 15 for the four case values and row 16 for P1 to P4.
            sheet["E15"].DoubleValue = prospectCase.Probability.OilCase;
            sheet["G15"].DoubleValue = prospectCase.Probability.GasCase;
            sheet["I15"].DoubleValue = prospectCase.Probability.OilAndGasCase;
            sheet["C16"].DoubleValue = prospectCase.Probability.ReservoirP1;
            sheet["E16"].DoubleValue = prospectCase.Probability.TrapP2;
            sheet["G16"].DoubleValue = prospectCase.Probability.ChargeP3;
            sheet["I16"].DoubleValue = prospectCase.Probability.RetentionP4;

            // F
            sheet["C18"].DoubleValue = prospectCase.Parameters.DepthToTopOfProspect.Low;
            // The parameter table uses column C for low, D for base and E for high across rows 18
            // to 34, in the same row order as the import.
            sheet["C19"].DoubleValue = prospectCase.Parameters.AreaOfClosure.Low;
            sheet["C20"].DoubleValue = prospectCase.Parameters.ReservoirThickness.Low;
            sheet["C21"].DoubleValue = prospectCase.Parameters.HcColumnInProspect.Low;
            sheet["C22"].DoubleValue = prospectCase.Parameters.GrossRockVol.Low;
            sheet["C23"].DoubleValue = prospectCase.Parameters.NetGross.Low;
            sheet["C24"].DoubleValue = prospectCase.Parameters.Porosity.Low;
            sheet["C25"].DoubleValue = prospectCase.Parameters.Permeability.Low;
            sheet["C26"].DoubleValue = prospectCase.Parameters.WaterSaturation.Low;
            sheet["C27"].DoubleValue = prospectCase.Parameters.Bg.Low;
            sheet["C28"].DoubleValue = prospectCase.Parameters.Bo.Low;
            sheet["C29"].DoubleValue = prospectCase.Parameters.GorFreeGas.Low;
            sheet["C30"].DoubleValue = prospectCase.Parameters.GorOil.Low;
            sheet["C31"].DoubleValue = prospectCase.Parameters.RecovOilMain.Low;
            sheet["C32"].DoubleValue = prospectCase.Parameters.RecovGasAss.Low;
            sheet["C33"].DoubleValue = prospectCase.Parameters.RecovGasMain.Low;
            sheet["C34"].DoubleValue = prospectCase.Parameters.RecovLiquidAss.Low;
            sheet["D18"].DoubleValue = prospectCase.Parameters.DepthToTopOfProspect.Base;
            sheet["D19"].DoubleValue = prospectCase.Parameters.AreaOfClosure.Base;
            sheet["D20"].DoubleValue = prospectCase.Parameters.ReservoirThickness.Base;
            sheet["D21"].DoubleValue = prospectCase.Parameters.HcColumnInProspect.Base;
            sheet["D22"].DoubleValue = prospectCase.Parameters.GrossRockVol.Base;
            sheet["D23"].DoubleValue = prospectCase.Parameters.NetGross.Base;
            sheet["D24"].DoubleValue = prospectCase.Parameters.Porosity.Base;
            sheet["D25"].DoubleValue = prospectCase.Parameters.Permeability.Base;
            sheet["D26"].DoubleValue = prospectCase.Parameters.WaterSaturation.Base;
            sheet["D27"].DoubleValue = prospectCase.Parameters.Bg.Base;
            sheet["D28"].DoubleValue = prospectCase.Parameters.Bo.Base;
            sheet["D29"].DoubleValue = prospectCase.Parameters.GorFreeGas.Base;
            sheet["D30"].DoubleValue = prospectCase.Parameters.GorOil.Base;
            sheet["D31"].DoubleValue = prospectCase.Parameters.RecovOilMain.Base;
            sheet["D32"].DoubleValue = prospectCase.Parameters.RecovGasAss.Base;
            sheet["D33"].DoubleValue = prospectCase.Parameters.RecovGasMain.Base;
            sheet["D34"].DoubleValue = prospectCase.Parameters.RecovLiquidAss.Base;
            sheet["E18"].DoubleValue = prospectCase.Parameters.DepthToTopOfProspect.High;
            sheet["E19"].DoubleValue = prospectCase.Parameters.AreaOfClosure.High;
            sheet["E20"].DoubleValue = prospectCase.Parameters.ReservoirThickness.High;
            sheet["E21"].DoubleValue = prospectCase.Parameters.HcColumnInProspect.High;
            sheet["E22"].DoubleValue = prospectCase.Parameters.GrossRockVol.High;
            sheet["E23"].DoubleValue = prospectCase.Parameters.NetGross.High;
            sheet["E24"].DoubleValue = prospectCase.Parameters.Porosity.High;
            sheet["E25"].DoubleValue = prospectCase.Parameters.Permeability.High;
            sheet["E26"].DoubleValue = prospectCase.Parameters.WaterSaturation.High;
            sheet["E27"].DoubleValue = prospectCase.Parameters.Bg.High;
            sheet["E28"].DoubleValue = prospectCase.Parameters.Bo.High;
            sheet["E29"].DoubleValue = prospectCase.Parameters.GorFreeGas.High;
            sheet["E30"].DoubleValue = prospectCase.Parameters.GorOil.High;
            sheet["E31"].DoubleValue = prospectCase.Parameters.RecovOilMain.High;
            sheet["E32"].DoubleValue = prospectCase.Parameters.RecovGasAss.High;
            sheet["E33"].DoubleValue = prospectCase.Parameters.RecovGasMain.High;
            sheet["E34"].DoubleValue = prospectCase.Parameters.RecovLiquidAss.High;
            // Temperature and pressure go to single cells below the table.
            sheet["C35"].DoubleValue = prospectCase.TemperatureTopRes;
            sheet["C36"].DoubleValue = prospectCase.PressureTopRes;

            // G
            sheet["F17"].StringValue = prospectCase.Comments;
        }

        /// <summary>
        /// Removes every "/" and "?" from the name and passes other characters through unchanged.
        /// For example, "A/B?" becomes "AB", and a name made only of these two characters becomes
        /// empty. The Contains checks skip a Replace when there is nothing to remove, and Contains
        /// throws on a null name.
        /// </summary>
        private static string CleanedName(string name)
        {
            string cleanedName = name;
            if (name.Contains("/"))
            {
                cleanedName = name.Replace("/", "");
            }

            // This checks the original name but replaces within cleanedName, so any "/" already
            // removed stays removed.
            if (name.Contains("?"))
            {
                cleanedName = cleanedName.Replace("?", "");
            }

            return cleanedName;
        }
    }
}
