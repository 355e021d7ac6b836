/*
 * Builds one IApplicationArea from a source string.
 */
namespace Dorvorio.Shared.Models.NPD.Applications
{
    public interface IApplicationAreaIo
    {
        IApplicationArea LoadFromText( string source );

    }
}
