/*
 * Draws a ring on the 2D map with a looping LineRenderer. InitBase creates the line and registers
 * Redraw on Radius and Position, so every change of either rebuilds the 64 ring points. Hover and
 * edit states switch the line to the edit colour and double its width; otherwise the themed colour
 * is used.
 */
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Managers;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Mapbox.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    /// <summary>
    /// A ring on the 2D map around a geo position, Radius kilometres away in every direction.
    /// </summary>
    public class GeoRadiusObject : MonoBehaviour
    {
        private const int RingSegments = 64;

        private readonly BaseOrthoScale _orthoScaler = new BaseOrthoScale(0.005f);
        private LineRenderer _line;
        private Color _color = ToolsManager.BaseLineColor;
        private bool _isHovered;
        private bool _isEditing;

        /// <summary>Radius in kilometres.</summary>
        public readonly DoubleWatchable Radius = new DoubleWatchable();
        public readonly SWatchable<Vector2d> Position = new SWatchable<Vector2d>();

        public GeoRadiusObject InitBase()
        {
            _line = ToolsManager.InitLineRenderer(gameObject.AddComponent<LineRenderer>(), transform, LineRendererMaterialType.Solid);
            _line.loop = true;
            ClearEvents();
            UpdateOrthoScale();
            return this;
        }

        /// <summary>Drops every listener but the ring's own redraw.</summary>
        public void ClearEvents()
        {
            // Listeners are dropped first, so calling this again never subscribes Redraw twice.
            Radius.RemoveAllListeners();
            Position.RemoveAllListeners();
            Radius.OnValueChanged += Redraw;
            Position.OnValueChanged += Redraw;
        }

        public void Clear()
        {
            // A zero radius puts every ring point on the center.
            Radius.Value = 0;
            _isHovered = false;
            _isEditing = false;
            RefreshColor();
        }

        public void SetHovered(bool isHovered)
        {
            _isHovered = isHovered;
            RefreshColor();
        }

        public void SetIsEditing(bool isEditing)
        {
            _isEditing = isEditing;
            RefreshColor();
        }

        public void SetTheme(IUiStyle style)
        {
            _color = style.UiMainFontColor;
            RefreshColor();
        }

        public void UpdateOrthoScale()
        {
            _line.widthMultiplier = _orthoScaler.Value * (_isHovered || _isEditing ? 2 : 1);
        }

        private void RefreshColor()
        {
            // Colour and width change together, since every state change passes through here.
            _line.SetColor(_isHovered || _isEditing ? ToolsManager.EditLineColor : _color);
            UpdateOrthoScale();
        }

        private void Redraw()
        {
            var center = Position.Value;
            // Kilometres per degree are measured at the center, so the ring keeps its shape in
            // kilometres. If one degree of the first component spans 111 km and one of the second
            // spans 55.6 km, a 10 km radius reaches about 0.09 degrees along the first and 0.18
            // along the second.
            var kilometersPerLatitude = RulerExtensions.GetGeoDistance(center, center + new Vector2d(1, 0));
            var kilometersPerLongitude = RulerExtensions.GetGeoDistance(center, center + new Vector2d(0, 1));
            var radius = Radius.Value;

            _line.SetPoints(Enumerable.Range(0, RingSegments).Select(i =>
            {
                // The angles are evenly spaced, and loop on the line joins the last point back to
                // the first.
                var angle = 2 * System.Math.PI * i / RingSegments;
                var geo = center + new Vector2d(radius * System.Math.Cos(angle) / kilometersPerLatitude,
                                                radius * System.Math.Sin(angle) / kilometersPerLongitude);
                return MapManager.Instance.GeoToWorldPosition(geo);
            }).ToArray());
        }
    }
}
