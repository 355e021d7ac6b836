/*
 * Base for GeoJSON features shown as a point icon placed at the bounding-box centre. A hit is a
 * position within pointSize × 32 world units of that centre on the XZ plane, so pointSize 0.5
 * gives a radius of 16.
 */
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Mapbox.Unity.Utilities;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.GeoJson.Models
{
    public abstract class AbstractPointMapObject : MapObject, IPointModel
    {
        public override abstract Sprite Sprite { get; }
        public Vector3 Position => BoundingBox.CenterWorld;
        public virtual float IconSizeReference => 1f;

        protected AbstractPointMapObject(Feature f, SubLayer layer) : base(f, layer)
        {
        }

        public override bool IntersectsGeo(Vector2 worldPosition, float pointSize) =>
            Vector2.Distance(BoundingBox.CenterWorld.ToVector2xz(), worldPosition) <= (pointSize * 32);
    }
}
