/*
 * Turns a cluttered number string into a cleaned string form.
 */
namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public interface IStringNumberCleaner
    {
        string CleanString(string clutteredStringNumber);
    }
}
