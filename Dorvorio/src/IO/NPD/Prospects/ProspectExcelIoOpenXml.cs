/*
 * Implements the prospect Excel interface with the Open XML SDK, and both import overloads throw
 * NotSupportedException. ExportAsExcelFile gets a template path from PlatformSpecificCodeSwitcher
 * through a callback. For each prospect it opens a document from that template, collects the
 * SheetData elements of its first worksheet part, and writes the second element's cell texts to
 * the console. ExportAsExcelFileStream does the same from a template stream, then passes that
 * sheet to SetCaseSheet and clones the document under a name built by CleanedName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.NPD.Prospect;

namespace Dorvorio.IO.NPD.Prospects
{
    public class ProspectExcelIoOpenXml : IProspectExcelIo
    {
        public INpdProspect ImportProspect(string filePath)
        {
            throw new NotSupportedException("Importing a prospect from a file is not supported.");
        }

        public INpdProspect ImportProspect(byte[] source)
        {
            throw new NotSupportedException("Importing a prospect from a byte array is not supported.");
        }

        public void ExportAsExcelFile(string path, IEnumerable<INpdProspect> prospects)
        {
            PlatformSpecificCodeSwitcher.ImportExcelFile(((cancelled, templatePath) =>
            {
                // The callback receives a cancellation flag and the chosen path; on cancel, no
                // prospect is processed.
                if (cancelled) return;

                foreach (INpdProspect prospectCase in prospects)
                {
                    SpreadsheetDocument excelFile = SpreadsheetDocument.CreateFromTemplate(templatePath);
                    // Collects the SheetData children of the first worksheet part's Worksheet. The
                    // indexing below needs at least two entries, and the discarded reads after it
                    // need four.
                    SheetData[] sheets = excelFile.WorkbookPart.WorksheetParts.ToArray()
                        .First().Worksheet.Elements<SheetData>()
                        .ToArray();

                    // Case
                    SheetData caseSheet = sheets[1];
                    _ = sheets[2];
                    _ = sheets[3];

                    foreach (Row caseSheetRow in caseSheet.Elements<Row>())
                    {
                        foreach (Cell caseSheetCell in caseSheetRow.Elements<Cell>())
                        {
                            // Each cell's text is followed by a space, and rows run together with
                            // no line break.
                            Console.Write(caseSheetCell.CellValue.Text + " ");
                        }
                    }
                }
            }));
        }

        public void ExportAsExcelFileStream(string outputPath, Stream excelTemplate,
            IEnumerable<INpdProspect> prospects)
        {
            foreach (INpdProspect prospectCase in prospects)
            {
                SpreadsheetDocument excelFile = SpreadsheetDocument.Create(excelTemplate,
                    DocumentFormat.OpenXml.SpreadsheetDocumentType.Template);
                SheetData[] sheets = excelFile.WorkbookPart.WorksheetParts.ToArray()
                    .First().Worksheet.Elements<SheetData>()
                    .ToArray();

                // Case
                SheetData caseSheet = sheets[1];

                foreach (Row caseSheetRow in caseSheet.Elements<Row>())
                {
                    foreach (Cell caseSheetCell in caseSheetRow.Elements<Cell>())
                    {
                        Console.Write(caseSheetCell.CellValue.Text + " ");
                    }
                }


                // Case sheet
                SetCaseSheet(caseSheet, prospectCase);

                // Uses the same name pattern as the IronXL export: the prefix plus the name with
                // "/" and "?" removed.
                excelFile.Clone(outputPath + "/discovery_and_prospect_data_" + CleanedName(prospectCase.Name) +
                                 ".xlsx");
            }
        }

        void SetCaseSheet(SheetData sheet, INpdProspect prospect)
        {
            throw new NotSupportedException("Writing the case sheet is not supported.");
        }

        /// <summary>
        /// Same rule as the IronXL version: every "/" and "?" is removed, and other characters are
        /// kept.
        /// </summary>
        private static string CleanedName(string name)
        {
            string cleanedName = name;
            if (name.Contains("/"))
            {
                cleanedName = name.Replace("/", "");
            }

            if (name.Contains("?"))
            {
                cleanedName = cleanedName.Replace("?", "");
            }

            return cleanedName;
        }
    }
}
