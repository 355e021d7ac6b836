/*
 * Mutable holder of one widget's open and locked flags and its screen position; the empty
 * constructor leaves it closed, unlocked and at the origin.
 */
using UnityEngine;

namespace Dorvorio.Models.ApplicationSettings.Layout
{
    public class WidgetPrefs : IWidgetPrefs
    {
        public bool Open { get; set; }
        public bool Locked { get; set; }
        public Vector2 Position { get; set; }

        public WidgetPrefs()
        {
        }

        public WidgetPrefs(bool open, bool locked, Vector2 position)
        {
            Open = open;
            Locked = locked;
            Position = position;
        }
    }
}
