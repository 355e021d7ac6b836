/*
 * Modal preview modes, from none through small and editable to uploading.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public enum PreviewState
    {
        None,
        Small,
        Editable,
        Uploading
    }
}
