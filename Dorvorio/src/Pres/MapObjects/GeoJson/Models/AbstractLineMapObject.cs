/*
 * Base for GeoJSON features drawn as lines. The constructor converts the feature geometry to
 * lat/lon polygons once. LineData builds the lines from those polygons on first read and then
 * caches them. Hit tests check the bounding box first and only then run the per-line test.
 */
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.Utils;
using UnityEngine;
using Line = Dorvorio.Pres.Utils.Line;

namespace Dorvorio.Pres.MapObjects.GeoJson.Models
{
    public abstract class AbstractLineMapObject : MapObject, ILineModel
    {
        protected readonly LatLonPolygon[] _polygons;
        private Line[] _lines;
        public abstract bool LoopLine { get; }

        public LatLonPolygon[] Polygons => _polygons;

        protected AbstractLineMapObject(Feature f, SubLayer layer) : base(f, layer)
        {
            _polygons = LatLonPolygon.FromGeometry(f.Geometry);
        }

        public Line[] LineData => _lines ??= Line.Create(Polygons);

        public override bool IntersectsGeo(Vector2 worldPosition, float pointSize) =>
            BoundingBox.ContainsWorld(worldPosition) && Line.Intersects(LineData, worldPosition, pointSize);
    }
}
