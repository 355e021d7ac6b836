using System.Collections.Generic;
using Dorvorio.Models.NPD.Companies;

namespace Dorvorio.IO.NPD.Companies
{
    /// <summary>
    /// Reads and writes the NPD company reserves list; source is a file path.
    /// </summary>
    public interface ICompanyReservesIo
    {
        IList<ICompanyReserve> Load(string source);
        void Save(string destination, IList<ICompanyReserve> companyReserves);
    }
}
