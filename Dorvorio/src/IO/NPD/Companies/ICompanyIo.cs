namespace Dorvorio.IO.NPD.Companies
{
    /// <summary>
    /// Reads and writes the NPD company list.
    /// </summary>
    public interface ICompanyIo
    {
    }
}
