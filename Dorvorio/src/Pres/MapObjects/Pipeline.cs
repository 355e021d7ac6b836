/*
 * Builds a non-looping pipeline line from a GeoJSON feature and reads its Content and Operator
 * properties. CheckDependencies links the end facilities by name through the Facility content and
 * raises OnPropertiesUpdated after each attempt.
 */
using GeoJSON.Net.Feature;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Utils;
using System;

namespace Dorvorio.Pres.MapObjects
{
	public class Pipeline : AbstractLineMapObject
	{
		public string Operator { get; }
		public string HcType { get; }
		
		public string FromFacilityName { get; }
		public Facility FromFacility { get; private set; }
		
		public string ToFacilityName { get; }
		public Facility ToFacility { get; private set; }

		public override bool LoopLine => false;
		public override Action OnPropertiesUpdated { get; set; }
		public override DataType DataType { get; } = DataType.Pipeline;


		public Pipeline(Feature pipeline, SubLayer layer) : base(pipeline, layer)
		{
			HcType = pipeline.Properties["Content"].ToString();
			Operator = pipeline.Properties["Operator"].ToString();
		}

		/// <summary>
		/// Returns null when Facility content is not available or the match is not a Facility.
		/// </summary>
		private Facility TryGetFacilityFromName(string facilityName)
		{
			if (ContentManager.Instance.TryGetDataTypeContent(DataType.Facility, out var rf))
			{
				return rf.FindByName(facilityName) as Facility;
			}

			return null;
		}

		protected override void CheckDependencies()
		{
			// Only unresolved ends are looked up, so a later call retries a failed lookup and
			// leaves a found facility alone.
			if (FromFacility == null)
			{
				FromFacility = TryGetFacilityFromName(FromFacilityName);
				OnPropertiesUpdated?.Invoke();
			}
			
			if (ToFacility == null)
			{
				ToFacility = TryGetFacilityFromName(ToFacilityName);
				OnPropertiesUpdated?.Invoke();
			}
		}
	}
}
