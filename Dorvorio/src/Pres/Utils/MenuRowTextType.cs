/*
 * Lists the kinds of text a menu text row can be: a header or a note.
 */
namespace Dorvorio.Pres.Utils
{
    public enum MenuRowTextType
    {
        Header,
        Note
    }
}
