/*
 * Loads a list of ISurfaceXyz objects from a source and saves one surface to a destination.
 */
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Surfaces
{
    public interface ISurfaceXyzIo
    {
        IList<ISurfaceXyz> Load(string source);

        void Save(string destination, ISurfaceXyz surface);
    }
}
