/*
 * Presentation sort keys: name, edit date, creation date and author.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Presentations
{
    public enum PresentationSortType
    {
        Name,
        DateEdited,
        DateCreated,
        Author
    }
}
