/*
 * Imports production profiles from an Excel workbook laid out as a fixed template. ImportFromPath
 * opens the workbook and picks up a reference from cell D7 of the general-info sheet. It sends
 * each sheet whose name starts with "Profil_", except "Profil_Total", to ParseSheet, collecting
 * ImportError entries instead of stopping on bad cells, rows or sheets. ParseSheet builds one
 * ProductionProfile from cells H7:H24, I7, J7 and AT35 and from yearly rows 39 to 114. It returns
 * null when the oil, gas or NGL series stays empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Dorvorio.Core.AuditInfo;
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.utils;
using Dorvorio.Shared.Models.Generic.Currency;
using Dorvorio.Shared.Models.Generic.Time;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.ProductionProfiles;
using FlexFramework.Excel;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.IO.ProductionProfiles
{
    public class ProductionProfileExcelIoFlexReader : IProductionProfileExcelIo
    {
        /// <summary>
        /// Unlike ImportFromPath, this lets a failure to open the workbook propagate to the caller.
        /// </summary>
        public List<string> GetWorksheets(string filePath)
        {
            var sheetNames = new List<string>();
            var workBook = new WorkBook(filePath);

            for (int i = 0; i < workBook.Count; i++)
            {
                sheetNames.Add(workBook[i].Name);
            }

            return sheetNames;
        }

        public (List<IProductionProfile>, List<ImportError>) ImportFromPath(string filePath)
        {
            var errors = new List<ImportError>();
            WorkBook workBook;

            try
            {
                workBook = new WorkBook(filePath, errors);
            }
            catch (Exception e)
            {
                errors.Add(new ImportError("N/A", "N/A", $"workBook Error: {e.Message}"));
                // A workbook that cannot be opened yields a null profile list, not an empty one,
                // so callers must check for null.
                return (null, errors);
            }

            var fileName = Path.GetFileName(filePath);
            // Set when the info sheet is reached and applied to each profile added after that.
            // Profile sheets that come before it in the workbook get the empty string.
            var approvedRef = "";
            var pps = new List<IProductionProfile>();
            
            for (int i = 0; i < workBook.Count; i++)
            {
                var sheetName = workBook[i].Name;

                /* Read generic infomation */
                try
                {
                    // string.Equals here is ordinal and case-sensitive, so the sheet name must
                    // match exactly.
                    if (sheetName.Equals("Generell info og kommentarer"))
                    {
                        approvedRef =
                            FlexReaderUtils.TryParseString(workBook[i]["D7"]);
                    }
                }
                catch (Exception)
                {
                    errors.Add(new ImportError(sheetName, "N/A",
                        "Error reading cell [D7] in sheet [Generell info og kommentarer]"));
                }

                /* Read production profiles */
                if (sheetName.StartsWith("Profil_") && !sheetName.Equals("Profil_Total"))
                {
                    var sheet = workBook[sheetName];

                    try
                    {
                        var pp = ParseSheet(sheet, fileName, AppManagers.SessionManager.Instance.CurrentUserTenantName, errors);
                        // A null result means the sheet lacked an oil, gas or NGL series, and it
                        // is dropped without an error entry.
                        if (pp != null)
                        {
                            if (pp.Name == string.Empty)
                            {
                                errors.Add(new ImportError(sheet.Name, $"H{i}",
                                    $"Error reading cell [H{i}] in [{sheet.Name}]: name not valid"));
                            }
                            else
                            {
                                // Every profile from this file gets an asset reference built from
                                // the same approvedRef.
                                pp.AssignAsset(new ContentReference(null, Guid.Empty, null, approvedRef));
                                pps.Add(pp);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A failing sheet is recorded and the loop moves on to the next sheet.
                        errors.Add(new ImportError(sheetName, "N/A", "Error reading sheet [" + sheet.Name + "]"));
                    }
                }
            }

            return (pps, errors);
        }

        /// <summary>
        /// Reads one profile sheet at fixed cell addresses. Cell and row failures are added to
        /// errors and replaced by defaults, so one bad cell does not lose the whole sheet.
        /// </summary>
        private IProductionProfile ParseSheet(WorkSheet sheet, string fileName, string source, List<ImportError> errors)
        {
            // toRow is exclusive, so the name is built from H7 through H24.
            var fromRow = 7;
            var toRow = 25;
            var name = "";
            var isFirstName = true;

            /* (H7:H24) Compute production profile name from a concatenated series of input */
            for (var j = fromRow; j < toRow; j++)
            {
                try
                {
                    // Blank cells are skipped, and "+" goes only between non-blank parts: H7 =
                    // "A", H8 empty and H9 = "B" give "A+B".
                    if (sheet[$"H{j}"].Value != null && sheet[$"H{j}"].Value.ToString() != string.Empty)
                    {
                        if (!isFirstName) name += "+";
                        name += FlexReaderUtils.TryParseString(sheet[$"H{j}"]);
                        isFirstName = false;
                    }
                }
                catch (Exception)
                {
                    errors.Add(new ImportError(sheet.Name, $"H{j}",
                        $"Error reading cell [H{j}] in [{sheet.Name}]"));
                }
            }

            /* (I7) Resource class */
            ResourceClass resourceClass;

            try
            {
                // Any exception while reading or parsing I7 records an error and falls back to
                // Unknown.
                resourceClass = ParseResourceClass(FlexReaderUtils.TryParseString(sheet["I7"]));
            }
            catch (Exception)
            {
                errors.Add(new ImportError(sheet.Name, "I7", 
                    "Error reading cell [I7] in [" + sheet.Name + "]"));
                resourceClass = ResourceClass.Unknown;
            }

            /* (J7) Project status, i.e. Approved/Fixed ('A') or Forecast ('F') */
            ProjectCategory projectCategory;

            try
            {
                projectCategory = ParseProjectCategory(FlexReaderUtils.TryParseString(sheet["J7"]));
            }
            catch (Exception)
            {
                errors.Add(new ImportError(sheet.Name, "J7",
                    "Error reading cell [J7] in [" + sheet.Name + "]"));
                projectCategory = ProjectCategory.NotSet;
            }

            /* (AT35) --- CUSTOM INPUTS --- Cost info */
            var moneyData = FlexReaderUtils.TryParseString(sheet["AT35"]).Split();
            // Title-casing and a closing "s" let "MILLION", "Million" or "millions" match the enum
            // name; anything unknown falls back to Dollar.
            if (!Enum.TryParse(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(moneyData[0].ToLower().TrimEnd('s') + "s"), 
                    out Dorvorio.Shared.Models.Generic.Currency.CurrencyUnit
                        currencyUnit))
                currencyUnit = Dorvorio.Shared.Models.Generic.Currency.CurrencyUnit.Dollar;

            // The second whitespace-separated word of AT35 is the currency code, e.g. "millions
            // NOK" gives NOK. This TryParse overload is case-sensitive, so "nok", an unknown code
            // or a missing second word all fall back to NOK.
            if (!Enum.TryParse(moneyData.Length > 1 ? moneyData[1] : string.Empty,
                out Dorvorio.Shared.Models.Generic.Currency.CurrencyCode
                    currencyCode)) currencyCode = Dorvorio.Shared.Models.Generic.Currency.CurrencyCode.NOK;

            // Profiles from this reader always use yearly steps.
            var timeUnit = TimeUnit.Years;

            // A fresh id on every parse means importing the same sheet twice gives two profiles
            // with different ids.
            var pId = Guid.NewGuid();
            var pp = new ProductionProfile("Not set", Guid.Empty, "Not set","Not set", source, fileName, sheet.Name, name, timeUnit, currencyCode, currencyUnit,
                resourceClass, projectCategory, AuditInfoUtils.GetCurrent(), pId);

            // Data rows run from 39 to 114, since the upper bound is exclusive.
            var fromProductionProfileRow = 39;
            var toProductionProfileRow = 115;

            for (int i = fromProductionProfileRow; i < toProductionProfileRow; i++)
            {
                try
                {
                    // int.Parse throws on a non-integer year, which sends the row to the catch
                    // below; an empty year cell becomes 0.
                    var year = sheet[$"H{i}"].Value != null ? int.Parse(sheet[$"H{i}"].Value.ToString()) : 0;

                    double oilResource = 0;
                    // double.TryParse sets the value to 0 when the text is not a number in the
                    // current culture, so an unreadable cell counts as 0 and not as an error.
                    if (sheet[$"O{i}"].Value != null) double.TryParse(sheet[$"O{i}"].Value.ToString(), out oilResource);

                    double gasResource = 0;
                    if (sheet[$"P{i}"].Value != null) double.TryParse(sheet[$"P{i}"].Value.ToString(), out gasResource);

                    double condResource = 0;
                    if (sheet[$"Q{i}"].Value != null) double.TryParse(sheet[$"Q{i}"].Value.ToString(), out condResource);

                    double oilSales = 0;
                    if (sheet[$"T{i}"].Value != null) double.TryParse(sheet[$"T{i}"].Value.ToString(), out oilSales);

                    double gasSales = 0;
                    if (sheet[$"U{i}"].Value != null) double.TryParse(sheet[$"U{i}"].Value.ToString(), out gasSales);

                    double condSales = 0;
                    if (sheet[$"V{i}"].Value != null) double.TryParse(sheet[$"V{i}"].Value.ToString(), out condSales);

                    double calEquiv = 0;
                    if (sheet[$"S{i}"].Value != null) double.TryParse(sheet[$"S{i}"].Value.ToString(), out calEquiv);

                    double gas2Prod = 0;
                    if (sheet[$"R{i}"].Value != null) double.TryParse(sheet[$"R{i}"].Value.ToString(), out gas2Prod);

                    // Derived, not read from the sheet: gasResource 2, gasSales 1, calEquiv 0.5
                    // and gas2Prod 1 give 2 + 1 + 0.5 + 1.9 = 5.4.
                    var vOilOeOverRunsProd = gasResource + gasSales + calEquiv + gas2Prod * 1.9;

                    double valueOverRuns = 0;
                    if (sheet[$"AT{i}"].Value != null) double.TryParse(sheet[$"AT{i}"].Value.ToString(), out valueOverRuns);

                    double capex = 0;
                    if (sheet[$"BK{i}"].Value != null) double.TryParse(sheet[$"BK{i}"].Value.ToString(), out capex);

                    double emissionsIntensity = 0;
                    if (sheet[$"CK{i}"].Value != null) double.TryParse(sheet[$"CK{i}"].Value.ToString(), out emissionsIntensity);

                    double emissions = 0;
                    if (sheet[$"CP{i}"].Value != null) double.TryParse(sheet[$"CP{i}"].Value.ToString(), out emissions);

                    // A row where every value, the derived one included, is zero is skipped, so
                    // blank trailing rows add no years; the year cell itself is not checked.
                    if (oilResource == 0 &&
                        gasResource == 0 &&
                        condResource == 0 &&
                        oilSales == 0 &&
                        gasSales == 0 &&
                        condSales == 0 &&
                        calEquiv == 0 &&
                        gas2Prod == 0 &&
                        vOilOeOverRunsProd == 0 &&
                        valueOverRuns == 0 &&
                        capex == 0 &&
                        emissionsIntensity == 0 &&
                        emissions == 0
                    ) continue;

                    // The same year goes to the production, cash-flow and emission series, so the
                    // three stay aligned row by row.
                    pp.AddProductionValues(year, oilResource, gasResource, condResource, oilSales, gasSales, condSales,
                        calEquiv, gas2Prod, vOilOeOverRunsProd);
                    // Only capex and valueOverRuns come from the sheet; the four remaining
                    // cash-flow values are passed as 0.
                    pp.AddCashFlowValues(year, capex, valueOverRuns, 0, 0, 0, 0);
                    pp.AddEmissionValues(year, emissionsIntensity, emissions);
                }
                catch (Exception)
                {
                    // A failing row is recorded and skipped; the rows after it are still read.
                    errors.Add(new ImportError(sheet.Name, $"Row {i}",
                        $"Error reading row {i} in sheet [{sheet.Name}]"));
                }
            }

            // The profile is kept only when the gas, oil and NGL base series each hold at least
            // one entry.
            if (pp.ProductionValues.GasValuesBase.Count == 0 ||
                pp.ProductionValues.OilValuesBase.Count == 0 ||
                pp.ProductionValues.NglValuesBase.Count == 0)
            {
                return null;
            }

            return pp;
        }

        /// <summary>
        /// Trims and lowercases the input, removes a leading "rc " and matches the first remaining
        /// word: "RC 4-5 abc" becomes "4-5" and maps to FourToFive. Anything unmatched is Unknown.
        /// </summary>
        private ResourceClass ParseResourceClass(string input)
        {
            input = input.Trim().ToLower();
            if (input.StartsWith("rc "))
                input = input.Substring(3).Trim();

            switch (input.Split(' ')[0])
            {
                case "0": return ResourceClass.Zero;
                case "0+1": return ResourceClass.ZeroPlusOne;
                case "0-3": return ResourceClass.ZeroToThree;
                case "1": return ResourceClass.One;
                case "2": return ResourceClass.Two;
                case "3": return ResourceClass.Three;
                case "4": return ResourceClass.Four;
                case "4-5": return ResourceClass.FourToFive;
                case "5": return ResourceClass.Five;
                case "6": return ResourceClass.Six;
                case "7": return ResourceClass.Seven;
                case "8": return ResourceClass.Eight;
                case "9": return ResourceClass.Nine;
                default: return ResourceClass.Unknown;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the J7 text: "A" gives LinCommitted and "F" gives
        /// LinFuture. Anything else, including "a" or " A", gives NotSet.
        /// </summary>
        private ProjectCategory ParseProjectCategory(string input)
        {
            switch (input)
            {
                case "A": return ProjectCategory.LinCommitted;
                case "F": return ProjectCategory.LinFuture;
                default: return ProjectCategory.NotSet;
            }
        }
    }
}
