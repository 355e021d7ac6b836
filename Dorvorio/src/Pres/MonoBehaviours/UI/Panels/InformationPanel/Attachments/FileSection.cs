/*
 * Attachment file sections; Document is the default value.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    public enum FileSection
    {
        Document,
        DataFile,
        Image,
        ProductionProfile
    }
}
