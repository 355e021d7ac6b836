using System.Collections.Generic;
using System.IO;
using Dorvorio.Shared.Models.NPD.Prospect;

namespace Dorvorio.IO.NPD.Prospects
{
    /// <summary>
    /// Writes prospects to the NPD prospect form in Excel.
    /// </summary>
    public interface IProspectExcelIo
    {
        /// <summary>
        /// Fills a copy of the template with each prospect and writes it to the output path.
        /// </summary>
        void ExportAsExcelFileStream(string outputPath, Stream excelTemplate, IEnumerable<INpdProspect> prospects);
    }
}
