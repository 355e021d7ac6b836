using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Passes Unity's size-change message of the object it sits on to OnDimensionsChanged, for
    /// code that does not own that object. Disabling the component pauses the calls.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformDimensionChangeWatcher : MonoBehaviour
    {
        public Action OnDimensionsChanged;

        [UsedImplicitly]
        private void OnRectTransformDimensionsChange()
        {
            if (!enabled) return;
            OnDimensionsChanged?.Invoke();
        }
    }
}
