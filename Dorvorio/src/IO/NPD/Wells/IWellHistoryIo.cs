namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reader of wellbore history documents.
    /// </summary>
    public interface IWellHistoryIo
    {
    }
}
