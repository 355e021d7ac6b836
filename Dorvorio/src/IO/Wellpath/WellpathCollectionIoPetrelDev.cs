using System.Collections.Generic;
using System.IO;
using Dorvorio.Models.Wellpath;

namespace Dorvorio.IO.Wellpath
{
    /// <summary>
    /// Reads every .dev file of a folder as a Petrel well deviation file.
    /// </summary>
    public class WellpathCollectionIoPetrelDev : IWellpathCollectionIo
    {
        private readonly IWellpathIo _wellpathIo = new WellpathIoPetrelDev();

        public IList<IWellpathRaw> Load(string sourceFolder)
        {
            var result = new List<IWellpathRaw>();
            foreach (var file in Directory.GetFiles(sourceFolder, "*.dev"))
            {
                result.Add(_wellpathIo.LoadFromFile(file));
            }
            return result;
        }
    }
}
