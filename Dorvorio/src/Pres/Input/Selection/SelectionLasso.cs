/*
 * Draws a freehand lasso outline on a PrimitiveCanvas as the pointer moves. Points in screen
 * pixels are collected, converted to 0-1 fractions of the screen, and redrawn as one path on each
 * update. StartSelection must be called first, because it creates the point list the other two
 * methods use.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrimitiveUI;

namespace Dorvorio.Pres.Input.Selection
{
    public class SelectionLasso : SelectionShape
    {
        private readonly PrimitiveCanvas _border;
        private List<Vector2> _points;

        public SelectionLasso(PrimitiveCanvas selectionBorder)
        {
            _border = selectionBorder;
        }
        
        public override void StartSelection(Vector2 startPos)
        {
            _points = new List<Vector2> {startPos};
        }

        public override void UpdateSelection(Vector2 pos)
        {
            // A point is recorded only when it lies more than 5 pixels from the last one. For
            // example, moving from (100,100) to (103,103), about 4.2 px, adds nothing.
            if(Vector2.Distance(_points.Last(), pos) > 5)
            {
                _points.Add(pos);
            }

            // A path needs at least two points, so nothing is drawn until the pointer has moved
            // far enough.
            if (_points.Count < 2)
            {
                return;
            }

            var screenPoints = new List<Vector2>();

            foreach (var point in _points)
            {
                screenPoints.Add(new Vector2(point.x / Screen.width, 
                                             point.y / Screen.height));
            }

            _border.Clear();
            _border.DrawPath(screenPoints.ToArray(), _borderStyle);
        }

        public override void EndSelection(Vector2 endPos)
        {
            _points.Add(endPos);
            // Appending the first point again closes the outline before the final redraw.
            _points.Add(_points.First());
            UpdateSelection(endPos);
            Debug.Log("Lasso selection is not implemented");
        }
    }
}
