/*
 * Reads one prospect from an Excel workbook through FlexFramework.Excel and turns it into an
 * NpdProspect. Both ImportProspect overloads open a workbook, take the sheet at index 1 and hand
 * it to ParseCase, which reads fixed cell addresses into a Case. Each overload then builds a new
 * NpdProspect with a fresh Guid from that Case. The path overload copies only the name, prospect
 * type, hydrocarbon case and play and lets exceptions escape, while the byte overload copies the
 * remaining fields too and returns null on any failure. TryParseHcCase and TryParseProspectType
 * turn single cells into enums, falling back to NotSet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexFramework.Excel;
using Dorvorio.IO.utils;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.NPD.Prospect;
using UnityEngine;

namespace Dorvorio.IO.NPD.Prospects
{
    /// <summary>
    /// Holds no fields, so each import builds its own WorkBook and Case and one instance can be
    /// reused for any number of imports.
    /// </summary>
    public class ProspectExcelIoFlexReader : IProspectExcelIo
    {
        /// <summary>
        /// Builds the prospect from only the name, prospect type, hydrocarbon case and play of the
        /// parsed Case; the other values ParseCase reads are not copied here. Nothing is caught, so
        /// a missing file or unreadable workbook throws to the caller.
        /// </summary>
        public INpdProspect ImportProspect(string filePath)
        {
            var wb = new WorkBook(filePath);
            var wsResource = wb[1];
            var prospectCase = ParseCase(wsResource, 1);

            // A new Guid is drawn on every call, so importing the same file twice gives two
            // prospects with different ids.
            return new NpdProspect(prospectCase.Name, Guid.NewGuid(), prospectCase.ProspectType,
                prospectCase.HcCase, prospectCase.Play);
        }

        /// <summary>
        /// Parses a workbook held in memory and, unlike the path overload, copies the other parsed
        /// fields onto the result as well. Any exception, from opening the workbook to reading
        /// cells, is logged and turned into a null return, so callers must check for null.
        /// </summary>
        public INpdProspect ImportProspect(byte[] source)
        {
            try
            {
                // The MemoryStream is disposed when the block exits, including on the return from
                // inside it; the WorkBook is built and fully read before that.
                using (Stream stream = new MemoryStream(source))
                {
                    var wb = new WorkBook(stream);
                    var wsResource = wb[1];
                    var prospectCase = ParseCase(wsResource, 1);
                    // CaseNumber here is always 1: ParseCase receives 1, and forceCaseNumber ?? 0
                    // keeps it.
                    var prospect = new NpdProspect(prospectCase.Name, Guid.NewGuid(), prospectCase.ProspectType,
                        prospectCase.HcCase, prospectCase.Play)
                    {
                        AssessmentYear = prospectCase.AssessmentYear,
                        Block = prospectCase.Block,
                        CaseNumber = prospectCase.CaseNumber
                    };
                    // Comments go through AppendComment rather than a setter, the same way
                    // ParseCase stored the F17 text on the Case.
                    prospect.AppendComment(prospectCase.Comments);
                    prospect.CutoffCriteria1 = prospectCase.CutoffCriteria1;
                    prospect.CutoffCriteria2 = prospectCase.CutoffCriteria2;
                    prospect.CutoffCriteria3 = prospectCase.CutoffCriteria3;
                    prospect.Evaluation = prospectCase.Evaluation;
                    prospect.InPlaceResources = prospectCase.InPlaceResources;
                    prospect.MainRisk = prospectCase.MainRisk;
                    prospect.Parameters = prospectCase.Parameters;
                    prospect.PressureTopRes = prospectCase.PressureTopRes;
                    prospect.TemperatureTopRes = prospectCase.TemperatureTopRes;
                    prospect.Probability = prospectCase.Probability;
                    prospect.RecoverableResources = prospectCase.RecoverableResources;
                    prospect.ReferenceDocument = prospectCase.ReferenceDocument;
                    prospect.Reservoir = prospectCase.Reservoir;
                    prospect.SeismicDatabase = prospectCase.SeismicDatabase;
                    prospect.ReportedByCompany = prospectCase.ReportedByCompany;
                    prospect.StructuralElement = prospectCase.StructuralElement;
                    prospect.Result = prospectCase.Result;
                    prospect.Source = prospectCase.Source;
                    prospect.TypeOfTrap = prospectCase.TypeOfTrap;
                    prospect.WaterDepthMeterMsl = prospectCase.WaterDepthMeterMsl;

                    return prospect;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not the stack trace; the second argument
                // is passed as true.
                PlatformSpecificCodeSwitcher.Log("Excel import failed with message " + e.Message + ".", true);
                return null;
            }
        }

        /// <summary>
        /// Reads the sheet by fixed cell addresses, so the workbook layout must match exactly: a
        /// shifted row or column quietly fills fields with a neighbouring cell's value. The case
        /// number is forceCaseNumber, or 0 when it is null; both callers pass 1.
        /// </summary>
        private Case ParseCase(WorkSheet sheet, int? forceCaseNumber = null)
        {
            // Header cells: block C2, name E2, prospect type G2, hydrocarbon case C4, reporting
            // company E4, reference document G4, assessment year K4.
            var prospectName = FlexReaderUtils.TryParseString(sheet["E2"]);
            var prospectType = TryParseProspectType(sheet["G2"]);
            var hcCase = TryParseHcCase(sheet["C4"]);

            // The fourth constructor argument is the fixed text "Not Set"; no cell feeds it.
            var c = new Case(prospectName,
                prospectType, hcCase, "Not Set", forceCaseNumber ?? 0);

            // Ensure sections
            c.EnsureSections();

            c.ReportedByCompany = FlexReaderUtils.TryParseString(sheet["E4"]);
            c.Block = FlexReaderUtils.TryParseString(sheet["C2"]);
            c.ReferenceDocument = FlexReaderUtils.TryParseString(sheet["G4"]);
            c.AssessmentYear = FlexReaderUtils.TryParseInt(sheet["K4"]);
            c.StructuralElement = FlexReaderUtils.TryParseString(sheet["E5"]);
            c.TypeOfTrap = FlexReaderUtils.TryParseString(sheet["G5"]);
            c.WaterDepthMeterMsl = FlexReaderUtils.TryParseInt(sheet["I5"]);
            var seismicDatabaseString = FlexReaderUtils.TryParseString(sheet["K5"]);
            // Only the exact, case-sensitive text "2D" selects TwoDimensional; any other text, for
            // example "2d" or "3D", gives ThreeDimensional.
            c.SeismicDatabase = seismicDatabaseString.Equals("2D") ? SeismicDatabase.TwoDimensional : SeismicDatabase.ThreeDimensional;

            // Rows 8 (oil) and 9 (gas) hold in-place volumes: columns D to G are the main phase
            // and H to K the associated phase, each as low P90, base mode, base mean, high P10.
            // For example, E9 is the gas main-phase base mode.
            c.InPlaceResources.OilMainPhase.LowP90 = FlexReaderUtils.TryParseDouble(sheet["D8"]);
            c.InPlaceResources.OilMainPhase.BaseMode = FlexReaderUtils.TryParseDouble(sheet["E8"]);
            c.InPlaceResources.OilMainPhase.BaseMean = FlexReaderUtils.TryParseDouble(sheet["F8"]);
            c.InPlaceResources.OilMainPhase.HighP10 = FlexReaderUtils.TryParseDouble(sheet["G8"]);
            c.InPlaceResources.GasMainPhase.LowP90 = FlexReaderUtils.TryParseDouble(sheet["D9"]);
            c.InPlaceResources.GasMainPhase.BaseMode = FlexReaderUtils.TryParseDouble(sheet["E9"]);
            c.InPlaceResources.GasMainPhase.BaseMean = FlexReaderUtils.TryParseDouble(sheet["F9"]);
            c.InPlaceResources.GasMainPhase.HighP10 = FlexReaderUtils.TryParseDouble(sheet["G9"]);
            c.InPlaceResources.OilAssociatedPhase.LowP90 = FlexReaderUtils.TryParseDouble(sheet["H8"]);
            c.InPlaceResources.OilAssociatedPhase.BaseMode = FlexReaderUtils.TryParseDouble(sheet["I8"]);
            c.InPlaceResources.OilAssociatedPhase.BaseMean = FlexReaderUtils.TryParseDouble(sheet["J8"]);
            c.InPlaceResources.OilAssociatedPhase.HighP10 = FlexReaderUtils.TryParseDouble(sheet["K8"]);
            c.InPlaceResources.GasAssociatedPhase.LowP90 = FlexReaderUtils.TryParseDouble(sheet["H9"]);
            c.InPlaceResources.GasAssociatedPhase.BaseMode = FlexReaderUtils.TryParseDouble(sheet["I9"]);
            c.InPlaceResources.GasAssociatedPhase.BaseMean = FlexReaderUtils.TryParseDouble(sheet["J9"]);
            c.InPlaceResources.GasAssociatedPhase.HighP10 = FlexReaderUtils.TryParseDouble(sheet["K9"]);

            // Recoverable volumes use the same column layout two rows lower, row 10 for oil and
            // row 11 for gas.
            c.RecoverableResources.OilMainPhase.LowP90 = FlexReaderUtils.TryParseDouble(sheet["D10"]);
            c.RecoverableResources.OilMainPhase.BaseMode = FlexReaderUtils.TryParseDouble(sheet["E10"]);
            c.RecoverableResources.OilMainPhase.BaseMean = FlexReaderUtils.TryParseDouble(sheet["F10"]);
            c.RecoverableResources.OilMainPhase.HighP10 = FlexReaderUtils.TryParseDouble(sheet["G10"]);
            c.RecoverableResources.GasMainPhase.LowP90 = FlexReaderUtils.TryParseDouble(sheet["D11"]);
            c.RecoverableResources.GasMainPhase.BaseMode = FlexReaderUtils.TryParseDouble(sheet["E11"]);
            c.RecoverableResources.GasMainPhase.BaseMean = FlexReaderUtils.TryParseDouble(sheet["F11"]);
            c.RecoverableResources.GasMainPhase.HighP10 = FlexReaderUtils.TryParseDouble(sheet["G11"]);
            c.RecoverableResources.OilAssociatedPhase.LowP90 = FlexReaderUtils.TryParseDouble(sheet["H10"]);
            c.RecoverableResources.OilAssociatedPhase.BaseMode = FlexReaderUtils.TryParseDouble(sheet["I10"]);
            c.RecoverableResources.OilAssociatedPhase.BaseMean = FlexReaderUtils.TryParseDouble(sheet["J10"]);
            c.RecoverableResources.OilAssociatedPhase.HighP10 = FlexReaderUtils.TryParseDouble(sheet["K10"]);
            c.RecoverableResources.GasAssociatedPhase.LowP90 = FlexReaderUtils.TryParseDouble(sheet["H11"]);
            c.RecoverableResources.GasAssociatedPhase.BaseMode = FlexReaderUtils.TryParseDouble(sheet["I11"]);
            c.RecoverableResources.GasAssociatedPhase.BaseMean = FlexReaderUtils.TryParseDouble(sheet["J11"]);
            c.RecoverableResources.GasAssociatedPhase.HighP10 = FlexReaderUtils.TryParseDouble(sheet["K11"]);

            c.Reservoir.ReservoirChronoFrom = FlexReaderUtils.TryParseString(sheet["C12"]);
            c.Reservoir.ReservoirChronoTo = FlexReaderUtils.TryParseString(sheet["C13"]);
            c.Reservoir.ReservoirLithoFrom = FlexReaderUtils.TryParseString(sheet["E12"]);
            c.Reservoir.ReservoirLithoTo = FlexReaderUtils.TryParseString(sheet["E13"]);
            c.Reservoir.SourceRockChronoPrimary = FlexReaderUtils.TryParseString(sheet["G12"]);
            c.Reservoir.SourceRockChronoSecondary = FlexReaderUtils.TryParseString(sheet["G13"]);
            c.Reservoir.SourceRockLithoPrimary = FlexReaderUtils.TryParseString(sheet["I12"]);
            c.Reservoir.SourceRockLithoSecondary = FlexReaderUtils.TryParseString(sheet["I13"]);
            c.Reservoir.SealChrono = FlexReaderUtils.TryParseString(sheet["K12"]);
            c.Reservoir.SealLitho = FlexReaderUtils.TryParseString(sheet["K13"]);

            // Row 15 holds the total, oil, gas and oil-and-gas case probabilities in C, E, G, I;
            // row 16 holds the four factors P1 to P4 in the same columns.
            c.Probability.TotalCase = FlexReaderUtils.TryParseDouble(sheet["C15"]);
            c.Probability.OilCase = FlexReaderUtils.TryParseDouble(sheet["E15"]);
            c.Probability.GasCase = FlexReaderUtils.TryParseDouble(sheet["G15"]);
            c.Probability.OilAndGasCase = FlexReaderUtils.TryParseDouble(sheet["I15"]);
            c.Probability.ReservoirP1 = FlexReaderUtils.TryParseDouble(sheet["C16"]);
            c.Probability.TrapP2 = FlexReaderUtils.TryParseDouble(sheet["E16"]);
            c.Probability.ChargeP3 = FlexReaderUtils.TryParseDouble(sheet["G16"]);
            c.Probability.RetentionP4 = FlexReaderUtils.TryParseDouble(sheet["I16"]);

            // Parameters span rows 18 to 34, one parameter per row in the same order for all three
            // passes; column C is the low value, D the base and E the high. For example, NetGross
            // is row 23, so D23 is its base.
            c.Parameters.DepthToTopOfProspect.Low = FlexReaderUtils.TryParseDouble(sheet["C18"]);
            c.Parameters.AreaOfClosure.Low = FlexReaderUtils.TryParseDouble(sheet["C19"]);
            c.Parameters.ReservoirThickness.Low = FlexReaderUtils.TryParseDouble(sheet["C20"]);
            c.Parameters.HcColumnInProspect.Low = FlexReaderUtils.TryParseDouble(sheet["C21"]);
            c.Parameters.GrossRockVol.Low = FlexReaderUtils.TryParseDouble(sheet["C22"]);
            c.Parameters.NetGross.Low = FlexReaderUtils.TryParseDouble(sheet["C23"]);
            c.Parameters.Porosity.Low = FlexReaderUtils.TryParseDouble(sheet["C24"]);
            c.Parameters.Permeability.Low = FlexReaderUtils.TryParseDouble(sheet["C25"]);
            c.Parameters.WaterSaturation.Low = FlexReaderUtils.TryParseDouble(sheet["C26"]);
            c.Parameters.Bg.Low = FlexReaderUtils.TryParseDouble(sheet["C27"]);
            c.Parameters.Bo.Low = FlexReaderUtils.TryParseDouble(sheet["C28"]);
            c.Parameters.GorFreeGas.Low = FlexReaderUtils.TryParseDouble(sheet["C29"]);
            c.Parameters.GorOil.Low = FlexReaderUtils.TryParseDouble(sheet["C30"]);
            c.Parameters.RecovOilMain.Low = FlexReaderUtils.TryParseDouble(sheet["C31"]);
            c.Parameters.RecovGasAss.Low = FlexReaderUtils.TryParseDouble(sheet["C32"]);
            c.Parameters.RecovGasMain.Low = FlexReaderUtils.TryParseDouble(sheet["C33"]);
            c.Parameters.RecovLiquidAss.Low = FlexReaderUtils.TryParseDouble(sheet["C34"]);
            c.Parameters.DepthToTopOfProspect.Base = FlexReaderUtils.TryParseDouble(sheet["D18"]);
            c.Parameters.AreaOfClosure.Base = FlexReaderUtils.TryParseDouble(sheet["D19"]);
            c.Parameters.ReservoirThickness.Base = FlexReaderUtils.TryParseDouble(sheet["D20"]);
            c.Parameters.HcColumnInProspect.Base = FlexReaderUtils.TryParseDouble(sheet["D21"]);
            c.Parameters.GrossRockVol.Base = FlexReaderUtils.TryParseDouble(sheet["D22"]);
            c.Parameters.NetGross.Base = FlexReaderUtils.TryParseDouble(sheet["D23"]);
            c.Parameters.Porosity.Base = FlexReaderUtils.TryParseDouble(sheet["D24"]);
            c.Parameters.Permeability.Base = FlexReaderUtils.TryParseDouble(sheet["D25"]);
            c.Parameters.WaterSaturation.Base = FlexReaderUtils.TryParseDouble(sheet["D26"]);
            c.Parameters.Bg.Base = FlexReaderUtils.TryParseDouble(sheet["D27"]);
            c.Parameters.Bo.Base = FlexReaderUtils.TryParseDouble(sheet["D28"]);
            c.Parameters.GorFreeGas.Base = FlexReaderUtils.TryParseDouble(sheet["D29"]);
            c.Parameters.GorOil.Base = FlexReaderUtils.TryParseDouble(sheet["D30"]);
            c.Parameters.RecovOilMain.Base = FlexReaderUtils.TryParseDouble(sheet["D31"]);
            c.Parameters.RecovGasAss.Base = FlexReaderUtils.TryParseDouble(sheet["D32"]);
            c.Parameters.RecovGasMain.Base = FlexReaderUtils.TryParseDouble(sheet["D33"]);
            c.Parameters.RecovLiquidAss.Base = FlexReaderUtils.TryParseDouble(sheet["D34"]);
            c.Parameters.DepthToTopOfProspect.High = FlexReaderUtils.TryParseDouble(sheet["E18"]);
            c.Parameters.AreaOfClosure.High = FlexReaderUtils.TryParseDouble(sheet["E19"]);
            c.Parameters.ReservoirThickness.High = FlexReaderUtils.TryParseDouble(sheet["E20"]);
            c.Parameters.HcColumnInProspect.High = FlexReaderUtils.TryParseDouble(sheet["E21"]);
            c.Parameters.GrossRockVol.High = FlexReaderUtils.TryParseDouble(sheet["E22"]);
            c.Parameters.NetGross.High = FlexReaderUtils.TryParseDouble(sheet["E23"]);
            c.Parameters.Porosity.High = FlexReaderUtils.TryParseDouble(sheet["E24"]);
            c.Parameters.Permeability.High = FlexReaderUtils.TryParseDouble(sheet["E25"]);
            c.Parameters.WaterSaturation.High = FlexReaderUtils.TryParseDouble(sheet["E26"]);
            c.Parameters.Bg.High = FlexReaderUtils.TryParseDouble(sheet["E27"]);
            c.Parameters.Bo.High = FlexReaderUtils.TryParseDouble(sheet["E28"]);
            c.Parameters.GorFreeGas.High = FlexReaderUtils.TryParseDouble(sheet["E29"]);
            c.Parameters.GorOil.High = FlexReaderUtils.TryParseDouble(sheet["E30"]);
            c.Parameters.RecovOilMain.High = FlexReaderUtils.TryParseDouble(sheet["E31"]);
            c.Parameters.RecovGasAss.High = FlexReaderUtils.TryParseDouble(sheet["E32"]);
            c.Parameters.RecovGasMain.High = FlexReaderUtils.TryParseDouble(sheet["E33"]);
            c.Parameters.RecovLiquidAss.High = FlexReaderUtils.TryParseDouble(sheet["E34"]);
            
            // Single values below the table: temperature in C35, pressure in C36, and three cutoff
            // criteria across C37, D37 and E37.
            c.TemperatureTopRes = FlexReaderUtils.TryParseDouble(sheet["C35"]);
            c.PressureTopRes = FlexReaderUtils.TryParseDouble(sheet["C36"]);
            c.CutoffCriteria1 = FlexReaderUtils.TryParseString(sheet["C37"]);
            c.CutoffCriteria2 = FlexReaderUtils.TryParseString(sheet["D37"]);
            c.CutoffCriteria3 = FlexReaderUtils.TryParseString(sheet["E37"]);
            // F17 sits just above the parameter table and holds free text, which is appended
            // rather than assigned.
            c.AppendComment(FlexReaderUtils.TryParseString(sheet["F17"]));

            return c;
        }

        /// <summary>
        /// Every call logs an error and then throws NotImplementedException, so exports must not be
        /// routed through this reader.
        /// </summary>
        public void ExportAsExcelFile(string path, IEnumerable<INpdProspect> prospects)
        {
            Debug.LogError("FlexReader does not implement Export.");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotImplementedException on every call, without logging first.
        /// </summary>
        public void ExportAsExcelFileStream(string outputPath, Stream excelTemplate, IEnumerable<INpdProspect> prospects)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Tries each form in turn and never throws for a bad cell. A null value gives NotSet.
        /// Integers and names are tried next, then the two shorthands. Anything left is logged and
        /// gives NotSet, so the import carries on.
        /// </summary>
        private static HydrocarbonCase TryParseHcCase(Cell cell)
        {
            if (cell.Value == null) return HydrocarbonCase.NotSet;

            // The cast checks nothing, so an integer cell holding 7 becomes (HydrocarbonCase)7
            // even if no member has that value.
            if (cell.IsInteger) return (HydrocarbonCase)cell.Integer;

            // Matching ignores case, so "oilandgas" finds the OilAndGas member; Enum.TryParse also
            // accepts numeric text, so a string cell holding "2" maps like the integer 2.
            if (Enum.TryParse(FlexReaderUtils.TryParseString(cell), true, out HydrocarbonCase hcCase)) return hcCase;

            if (cell.IsString)
            {
                if (cell.Value.Equals(string.Empty)) return HydrocarbonCase.NotSet;
                // ToLower makes the shorthands match in any case, so "O&G" and "Oil&Gas" both give
                // OilAndGas. They need this branch because '&' cannot appear in an enum member
                // name.
                if (cell.String.ToLower() == "o&g" || cell.String.ToLower() == "oil&gas")
                    return HydrocarbonCase.OilAndGas;
            }

            Debug.LogError($"Failed parsing call '{cell}' as HydrocarbonCase");
            return HydrocarbonCase.NotSet;
        }

        /// <summary>
        /// Unlike TryParseHcCase, numeric cells are not accepted and nothing is logged: any null or
        /// non-string cell gives NotSet.
        /// </summary>
        private static ProspectType TryParseProspectType(Cell cell)
        {
            if (cell.Value == null || !cell.IsString)
                return ProspectType.NotSet;

            if (cell.Value.Equals(string.Empty))
                return ProspectType.NotSet;

            // Matching ignores case; an unknown name gives NotSet, as an empty cell does.
            return Enum.TryParse(FlexReaderUtils.TryParseString(cell), true, out ProspectType prospectType)
                ? prospectType : ProspectType.NotSet;
        }
    }
}
