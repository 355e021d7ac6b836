using System.Collections.Generic;
using System.IO;
using Dorvorio.Models.NPD.Companies;

namespace Dorvorio.IO.NPD.Companies
{
    /// <summary>
    /// Reads and writes the NPD company list.
    /// </summary>
    public interface ICompanyIo
    {
        IList<ICompany> Load(TextReader reader);
        void Save(string destination, IList<ICompany> companies);
    }
}
