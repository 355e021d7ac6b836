/*
 * Exposes a settable change callback and a way to clear its listeners.
 */
using System;

namespace Dorvorio.Pres.MonoBehaviours.Map.Content
{
    public interface IWatchable
    {
        Action OnValueChanged { get; set; }
        void RemoveAllListeners();
    }
}
