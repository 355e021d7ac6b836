/*
 * Production profile layout contexts: import, info panel, and moving a profile set.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Attachments
{
    public enum ProdLayoutType
    {
        Import,
        InfoPanel,
        MoveProfileSet
    }
}
