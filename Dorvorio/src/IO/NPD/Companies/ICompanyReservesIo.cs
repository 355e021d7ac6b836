namespace Dorvorio.IO.NPD.Companies
{
    /// <summary>
    /// Reads and writes the NPD company reserves list; source is a file path.
    /// </summary>
    public interface ICompanyReservesIo
    {
    }
}
