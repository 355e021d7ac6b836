/*
 * Which of two sources licensee data comes from.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.QuanorenData.Field
{
    public enum LicenceeSource
    {
        Jallator,
        Npd
    }
}
