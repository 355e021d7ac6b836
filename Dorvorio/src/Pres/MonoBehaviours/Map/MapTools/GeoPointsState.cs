using System.Collections.Generic;
using System.Linq;
using Dorvorio.Undoables;
using Mapbox.Utils;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    /// <summary>
    /// Undo snapshot of the geo positions of one or more points. SetState puts them back and
    /// returns a snapshot of the positions it replaced, for redo.
    /// </summary>
    public class GeoPointsState : IRevertableState
    {
        private readonly (GeoPoint point, Vector2d position)[] _positions;

        public GeoPointsState(IEnumerable<GeoPoint> points)
        {
            _positions = points.Select(p => (p, p.GeoPosition)).ToArray();
        }

        public IRevertableState SetState()
        {
            var current = new GeoPointsState(_positions.Select(p => p.point));
            foreach (var (point, position) in _positions)
            {
                if (point)
                    point.SetGeoPosition(position);
            }

            return current;
        }
    }
}
