using System.Collections.Generic;
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Shared.Models.ProductionProfiles;

namespace Dorvorio.IO.ProductionProfiles
{
    /// <summary>
    /// Reads production profiles from an Excel workbook.
    /// </summary>
    public interface IProductionProfileExcelIo
    {
        /// <summary>
        /// The profiles read and the errors met on the way; the profiles are null when the
        /// workbook cannot be opened.
        /// </summary>
        (List<IProductionProfile>, List<ImportError>) ImportFromPath(string filePath);
    }
}
