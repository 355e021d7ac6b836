/*
 * Holds a GeoJSON feature's bounding box in both geographic and world form for overlap and
 * containment tests. The constructor fills in the feature's bounding box if it is absent. It then
 * reads the first four values as two corners, takes their centre as a lat/lon coordinate, and
 * projects the south-west and north-east corners through the map manager into a world rectangle on
 * the x/z plane. After construction all values are read-only.
 */
using GeoJSON.Net.Feature;
using Dorvorio.IO.utils;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;
using Dorvorio.Core.Managers;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.Utils
{
	public class BoundingBox
	{
		public readonly LatLonCoordinate LatLonCoordinate;
		public readonly Vector2dBounds LatLonBounds;
		public readonly Vector3 CenterWorld;
		public readonly Rect BoundsWorld;

		public BoundingBox(Feature f)
		{
			// The bounding box is created from the geometry first, because the next lines index
			// entries 0 to 3.
			if (f.BoundingBoxes == null)
				GeoJsonUtils.CreateAndAddBoundingBox(f, f.Geometry);
			
			var nw = new Vector2d(f.BoundingBoxes[0], f.BoundingBoxes[1]);
			var se = new Vector2d(f.BoundingBoxes[2], f.BoundingBoxes[3]);
			LatLonBounds = new Vector2dBounds(nw, se);
			LatLonCoordinate = new LatLonCoordinate(LatLonBounds.Center.x, LatLonBounds.Center.y);
			// ToVector2xz drops the height, so BoundsWorld is measured in world x and z.
			var vectorDown = AppManagers.MapManager.Instance.GeoToWorldPosition(LatLonBounds.SouthWest).ToVector2xz();
			var vectorUp = AppManagers.MapManager.Instance.GeoToWorldPosition(LatLonBounds.NorthEast).ToVector2xz();
			BoundsWorld = RectExtensions.CreateFrom(new[] { vectorDown, vectorUp });
			CenterWorld = BoundsWorld.center.ToVector3xz();
		}

		public bool IntersectsGeo(Vector2dBounds boundsGeo) => LatLonBounds.Intersect(boundsGeo);
		public bool ContainsWorld(Vector3 point) => BoundsWorld.Contains(point);
		public bool IntersectsWorld(Rect bounds) => BoundsWorld.Overlaps(bounds);
	}
}
