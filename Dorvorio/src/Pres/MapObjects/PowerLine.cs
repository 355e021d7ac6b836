/*
 * A non-looping line map object of the PowerLine data type that adds nothing to the base
 * construction from a GeoJSON feature.
 */
using System;
using GeoJSON.Net.Feature;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.MapObjects
{
	public class PowerLine : AbstractLineMapObject
	{
		public override DataType DataType => DataType.PowerLine;

		public override Action OnPropertiesUpdated { get; set; }

		public override bool LoopLine => false;
		
		public PowerLine(Feature f, SubLayer layer) : base(f, layer)
		{
		}
	}
}
