/*
 * Loads ISurface objects from a source, a file, text or LoadFromRawDataCosmos input.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Surfaces
{
    public interface ISurfaceIo
    {
        IList<ISurface> LoadAll(string source);
        ISurface LoadFromText(string text);
        ISurface LoadFromFile(string source);

        ISurface LoadFromRawDataCosmos( string text );
    }
}
