using UnityEngine;

namespace Dorvorio.Models.ApplicationSettings.Layout
{
    /// <summary>
    /// Stored state of one widget: open, locked, and its position as a fraction of its parent.
    /// </summary>
    public interface IWidgetPrefs
    {
        bool Open { get; }
        bool Locked { get; }
        Vector2 Position { get; }
    }
}
