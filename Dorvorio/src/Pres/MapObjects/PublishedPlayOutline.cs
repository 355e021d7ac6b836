/*
 * Polygon map object for a published play outline that reads its Name, Age and Group properties
 * once in the constructor through TryGetPropertyWithName; the values are get-only and never
 * refreshed.
 */
using System;
using Dorvorio.Pres.Layers;
using Dorvorio.IO.utils;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.MapObjects
{
	public class PublishedPlayOutline : AbstractPolygonMapObject
	{
		public override Action OnPropertiesUpdated { get; set; }
		public string PlayName { get; }
		public string Age { get; }
		public string Group { get; }
		public override DataType DataType { get; } = DataType.PublishedPlayOutline;

		public PublishedPlayOutline(Feature play, SubLayer layer) : base(play, layer)
		{
			var _ = play.Geometry.Type;
			PlayName = JsonParserExtensions.TryGetPropertyWithName(play, "Name");
			Age = JsonParserExtensions.TryGetPropertyWithName(play, "Age");
			Group = JsonParserExtensions.TryGetPropertyWithName(play, "Group");
		}

		/// <summary>
		/// Empty override, so this type runs no dependency check.
		/// </summary>
		protected override void CheckDependencies()
		{
		}
	}
}
