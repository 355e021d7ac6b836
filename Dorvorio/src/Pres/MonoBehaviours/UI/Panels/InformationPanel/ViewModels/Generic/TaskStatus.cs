/*
 * Task statuses; Unknown is 0, which is the value a default-initialized field holds.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.Generic
{
    public enum TaskStatus
    {
        Unknown,
        Approved,
        InProcess,
        Dropped,
        NoDrill,
        WillDrill
    }
}
