/*
 * Reads INpdProspect objects from a source, a file, text or LoadFromRawDataCosmos input, and
 * writes a list of them out through Export.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public interface INpdProspectIo
    {
        IList<INpdProspect> LoadAll( string source);
        INpdProspect LoadFromFile(string source);
        INpdProspect LoadFromText(string text);

        INpdProspect LoadFromRawDataCosmos(string text);

        void Export(string path, bool singleFile, IList<INpdProspect> prospects);
    }
}
