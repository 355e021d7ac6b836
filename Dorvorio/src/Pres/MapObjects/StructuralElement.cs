/*
 * Polygon map object of DataType.StructuralElement with three get-only string properties. The
 * constructor passes the feature and sub-layer to AbstractPolygonMapObject and sets Topography to
 * an empty string.
 */
using System;
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.MapObjects
{
	public class StructuralElement : AbstractPolygonMapObject
	{
		public string GeologicalAge { get; }
		public string MainArea { get; }
		public string Topography { get; }
		public override Action OnPropertiesUpdated { get; set; }

		public override DataType DataType { get; } = DataType.StructuralElement;

		public StructuralElement(Feature structuralElement, SubLayer layer) : base(structuralElement, layer)
		{
			Topography = "";
		}
	}
}
