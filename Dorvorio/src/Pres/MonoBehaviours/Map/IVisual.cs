/*
 * A visibility flag, with an event raised when it changes.
 */
using System;

namespace Dorvorio.Pres.MonoBehaviours.Map
{
    public interface IVisual
    {
        public event Action VisibilityChanged;
        public bool IsVisible { get; }
    }
}
