/*
 * Mirrors Unity select and deselect events on this GameObject into the IsSelected watchable,
 * setting it to true on select and false on deselect.
 */
using Dorvorio.Core.Watchables;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    public class SelectableWatcher : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public readonly BoolWatchable IsSelected = new BoolWatchable();
        
        public void OnSelect(BaseEventData eventData)
        {
            IsSelected.Value = true;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            IsSelected.Value = false;
        }
    }
}
