using System;
using System.Collections.Generic;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    /// <summary>
    /// A tool object made of a list of geo points, each a child GeoPoint that can be dragged.
    /// </summary>
    public abstract class AbstractGeoPointObject : ToolObject
    {
        private readonly List<GeoPoint> _points = new List<GeoPoint>();

        public IEnumerable<GeoPoint> Points => _points;

        /// <summary>A point was added or removed.</summary>
        public Action OnPointsCollectionChanged;

        /// <summary>A point moved.</summary>
        public Action OnPointUpdate;

        /// <summary>A point moved, or was added or removed.</summary>
        public Action OnAnyPointChange;

        protected bool ShowPoints { get; set; } = true;

        /// <summary>Replaces all points with new ones at the geo positions.</summary>
        public void SetPoints(List<Vector2d> geoPositions)
        {
            foreach (var point in _points)
                Destroy(point.gameObject);
            _points.Clear();

            foreach (var geoPosition in geoPositions)
                _points.Add(NewPoint(geoPosition));

            PointsCollectionChanged();
        }

        public GeoPoint AddPoint(Vector2d geoPosition)
        {
            var point = NewPoint(geoPosition);
            _points.Add(point);
            PointsCollectionChanged();
            return point;
        }

        public virtual void RemovePoint(GeoPoint point)
        {
            if (!_points.Remove(point))
                return;

            Destroy(point.gameObject);
            PointsCollectionChanged();
        }

        private GeoPoint NewPoint(Vector2d geoPosition)
        {
            var point = new GameObject("GeoPoint").AddComponent<GeoPoint>().Init(ShowPoints);
            point.transform.SetParent(transform, true);
            point.SetGeoPosition(geoPosition);
            point.OnPositionUpdate += PointUpdated;
            return point;
        }

        private void PointUpdated()
        {
            OnPointUpdate?.Invoke();
            OnAnyPointChange?.Invoke();
        }

        private void PointsCollectionChanged()
        {
            OnPointsCollectionChanged?.Invoke();
            OnAnyPointChange?.Invoke();
        }
    }
}
