/*
 * Turns UTM points into map world positions. x and y become easting and northing,
 * GeoConversions.UtmToLatLon converts them for the given zone, and MapManager.Instance places each
 * result in the world, keeping its x and z while height comes from the original z times
 * _heightScale.
 */
using System.Linq;
using GeoJSON.Net.Geometry;
using Dorvorio.Core.Managers.AppManagers;
using UnityEngine;

namespace Dorvorio.Pres.Utils.PointTransformations
{
	public class UtmToLatLonInWorldPointTransformation : IPointTransformation
	{
		private readonly float _heightScale;

		public UtmToLatLonInWorldPointTransformation()
			: this(0.01f)
		{
		}

		public UtmToLatLonInWorldPointTransformation(float heightScale)
		{
			_heightScale = heightScale;
		}

		/// <summary>
		/// Zip pairs results with inputs by index. With the default scale 0.01, an input z of -2500
		/// gives a height of -25.
		/// </summary>
		public Vector3[] Transform(Vector3[] points, string geodeticDatum, int utmZone) => UtmToLatLon(points, geodeticDatum, utmZone)
			.Select(LatLonToWorldPos)
			.ToArray()
			.Zip(points,
				(worldPoint, originalPoint) => new Vector3(worldPoint.x, originalPoint.z * _heightScale, worldPoint.z))
			.ToArray()
			;

		/// <summary>
		/// Vector2d takes longitude first here, then latitude.
		/// </summary>
		private Vector3 LatLonToWorldPos(IPosition latLon) =>
			MapManager.Instance.GeoToWorldPosition(new Mapbox.Utils.Vector2d(latLon.Longitude, latLon.Latitude));

		private IPosition[] UtmToLatLon(Vector3[] points, string datum, int utmZone)
		{
			var utmEasts = points.Select(point => (double) point.x).ToArray();
			var utmNorths = points.Select(point => (double) point.y).ToArray();

			var utmPositions = new IPosition[utmEasts.Length];
			for (var i = 0; i < utmEasts.Length; i++)
				utmPositions[i] = new Position(utmEasts[i], utmNorths[i]);

			return GeoConversions.UtmToLatLon(utmPositions, utmZone);
		}
	}
}
