/*
 * Base for selection outlines. Subclasses receive start, update and end positions, and all of them
 * share one static stroke style set through SetStrokeStyle.
 */
using PrimitiveUI;
using UnityEngine;

namespace Dorvorio.Pres.Input.Selection
{
    public abstract class SelectionShape
    {
        protected static StrokeStyle _borderStyle { get; private set; }
        
        public static void SetStrokeStyle(StrokeStyle strokeStyle)
        {
            _borderStyle = strokeStyle;
        }
        
        public abstract void StartSelection(Vector2 startPos);
        public abstract void UpdateSelection(Vector2 pos);
        public abstract void EndSelection(Vector2 endPos);
    }
}
