namespace Dorvorio.Models.NPD.Fields
{
    /// <summary>
    /// One record of the activity status of a field over a period, as listed by the field manager.
    /// </summary>
    public interface IFieldActivityStatus
    {
    }
}
