/*
 * Models a zone attributes reply: an array of settable records, each tying a zone case and its
 * zone attributes to a referenced content item and source.
 */
using System.Collections.Generic;
using Dorvorio.Shared.Models.Generic.ZoneAttributes;

namespace Dorvorio.Shared.Models.API.Content
{
	public class GetZoneAttributesForContentModel 
	{
		public ZoneAttributesDto[] result { get; set; }
	}

	public class ZoneAttributesDto
	{
		public string ReferenceDataType { get; set; }
		public string ReferenceContentType { get; set; }
		/// <summary>
		/// Held as text here, unlike the Guid that the ZoneAttributes model uses for the same
		/// value.
		/// </summary>
		public string ReferenceContentId { get; set; }
		public string ReferenceContentName { get; set; }
		public string ContentId { get; set; }
		public string ZoneCase { get; set; }
		public string Source { get; set; }
		public List<ZoneAttribute> ZoneAttributeValues { get; set; }
	}
}
