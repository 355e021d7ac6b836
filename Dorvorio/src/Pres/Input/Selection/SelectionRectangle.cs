/*
 * Draws a rectangular selection outline while dragging. On release it either box-selects through
 * SelectionManager or, when InputHandler reports a non-drag click, selects the topmost hovered map
 * object. The outline is drawn in screen fractions, while the box handed to SelectionManager is
 * built from the raw pixel start and end positions.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;
using PrimitiveUI;
using UnityEngine;

namespace Dorvorio.Pres.Input.Selection
{
    public class SelectionRectangle : SelectionShape
    {
        private readonly PrimitiveCanvas _border;
        private StrokeStyle _strokeStyle;
        private Vector2 _startPos;
        /// <summary>
        /// Gates UpdateSelection so that moves outside a Start/End pair draw nothing.
        /// </summary>
        private bool    _isActive;
        
        public SelectionRectangle(PrimitiveCanvas selectionBorder)
        {
            _border = selectionBorder;
        }
        
        public override void StartSelection(Vector2 startPos)
        {
            _isActive   = true;
            // The shared style is copied at start, so a SetStrokeStyle call during a drag does not
            // change the current outline.
            _strokeStyle = _borderStyle;
            _startPos = startPos;
            UpdateSelection(startPos);
        }
        
        public override void UpdateSelection(Vector2 pos)
        {
            if (!_isActive)
            {
                return;
            }
            var endPos = new Vector2(pos.x / Screen.width, 
                          pos.y / Screen.height);
            var startPos = new Vector2(_startPos.x / Screen.width, 
                              _startPos.y / Screen.height);
            _border.Clear();
            // Five points trace the four corners in order and return to the start to close the
            // outline. For example, a start of (0.1,0.2) and an end of (0.4,0.6) give (0.1,0.2),
            // (0.4,0.2), (0.4,0.6), (0.1,0.6), (0.1,0.2).
            _border.DrawPath(new[]
                            {
                                startPos,
                                new Vector2(endPos.x, startPos.y),
                                endPos,
                                new Vector2(startPos.x, endPos.y),
                                startPos
                            }, 
                            _strokeStyle);
        }

        public override void EndSelection(Vector2 endPos)
        {
            // The final redraw runs before _isActive is cleared. After that, updates are ignored
            // until the next StartSelection.
            UpdateSelection(endPos);
            _isActive = false;
            
            if (!InputHandler.IsNonDrag)
            {
                SelectionManager.Instance.BoxSelection(RectExtensions.CreateFrom(new[] {_startPos, endPos}), true, true);
            }
            else
            {
                var clickedObject = InputHandler.TopHoveredMapObject;
                if (clickedObject != null)
                {
                    SelectionManager.Instance.SelectMapObject(clickedObject);
                }
            }
        }
    }
}
