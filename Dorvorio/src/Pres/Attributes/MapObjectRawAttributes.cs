/*
 * Property bag holding a field's descriptive attributes (name, id, operator, status, discovery
 * wellbore, completion date, area, owner and supply base), with no logic.
 */
using System;
using GeoJSON.Net.Feature;

namespace Dorvorio.pres.Attributes
{
	public class MapObjectRawAttributes
	{
		public string FieldName { get; set; }
		public int FieldNpdId { get; set; }
		public string Operator { get; set; }
		public string CurrentActivityStatus { get; set; }
		public string DiscoveryWellbore { get; set; }
		public DateTime CompletionDate { get; set; }
		public string MainArea { get; set; }
		public string OwnerKind { get; set; }
		public string OwnerName { get; set; }
		public string MainSupplyBase { get; set; }
	}
}
