using System.Collections.Generic;
using System.IO;
using Dorvorio.Shared.Models.NPD.Prospect;

namespace Dorvorio.IO.NPD.Prospects
{
    /// <summary>
    /// Reads a prospect from, or writes prospects to, the NPD prospect form in Excel. An
    /// implementation may support one direction only and throw NotSupportedException for the
    /// other.
    /// </summary>
    public interface IProspectExcelIo
    {
        INpdProspect ImportProspect(string filePath);
        INpdProspect ImportProspect(byte[] source);
        void ExportAsExcelFile(string path, IEnumerable<INpdProspect> prospects);

        /// <summary>
        /// Fills a copy of the template with each prospect and writes it to the output path.
        /// </summary>
        void ExportAsExcelFileStream(string outputPath, Stream excelTemplate, IEnumerable<INpdProspect> prospects);
    }
}
