/*
 * A settable change callback plus a member to clear all of its listeners.
 */
using System;

namespace Dorvorio.Core.Watchables
{
    public interface IWatchable
    {
        Action OnValueChanged { get; set; }
        void RemoveAllListeners();
    }
}
