using UnityEngine.EventSystems;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// The grab handle of a rearrangable row: an event trigger on which the list layout registers
    /// its drag events.
    /// </summary>
    public class DragHandler : EventTrigger
    {
    }
}
