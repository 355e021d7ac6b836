/*
 * Makes a ruler out of the line tool: one open line in the base colour whose points users can
 * insert and drag, and a label that moves to the last point and shows the summed geo distance
 * between consecutive points. Init must be called first; it sets the base up and then hooks
 * RefreshLabel to point changes. Its geometry exports as a GeoJSON LineString with no custom
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using GeoJSON.Net.Geometry;

namespace Dorvorio.Pres.MonoBehaviours.Map.MapTools
{
    /// <summary>
    /// A ruler along a line of points; its label shows the length in kilometres.
    /// </summary>
    public class LinearRulerToolObject : LineToolObjectBase
    {
        public override ToolType ToolType => ToolType.LinearRuler;

        protected override int MinPointsCount => 2;

        public LinearRulerToolObject Init()
        {
            InitBase();
            // Set after InitBase, so the label created there is retitled through the name change
            // handler until points change.
            Name.Value = "Ruler";
            LineCount = 1;
            LineMaterial = Pres.Factories.MaterialFactory.UnlitColor(ToolsManager.BaseLineColor);
            LoopLine = false;
            HideNewPoints = false;

            OnAnyPointChange += RefreshLabel;
            return this;
        }

        /// <summary>The length along all points in kilometres.</summary>
        private double Length()
        {
            var points = Points.Select(p => p.GeoPosition).ToArray();
            double length = 0;
            // Sums consecutive pairs only, never the step from last back to first; fewer than two
            // points give 0.
            for (var i = 1; i < points.Length; i++)
                length += RulerExtensions.GetGeoDistance(points[i - 1], points[i]);
            return length;
        }

        private void RefreshLabel()
        {
            // Rounded to three decimals: 1.23456 shows as 1.235 km.
            Label.text = $"{Math.Round(Length(), 3)} km";
            var last = Points.LastOrDefault();
            // With no points the label stays where it is.
            if (last)
                Label.transform.position = last.WorldPosition;
        }

        public override IGeometryObject GetGeometry()
        {
            return new LineString(Points.Select(p => (IPosition)new Position(p.GeoPosition.x, p.GeoPosition.y)));
        }

        public override Dictionary<string, object> GetCustomProperties()
        {
            return null;
        }
    }
}
