/*
 * Builds a licence from a GeoJSON feature. It reads Operator and ApplicationYear, and parses the
 * Licensees property, a JSON array, into Licensee objects appended to Licencees.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Layers;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Utils;
using GeoJSON.Net.Feature;
using Newtonsoft.Json;
using Dorvorio.Shared.Models.NOD.Prospect;

namespace Dorvorio.Pres.MapObjects
{
	public class OfferedLicenceArea : LicenceBase
	{
		public int ApplicationYear { get; }

		public OfferedLicenceArea(Feature area, SubLayer layer) : base(area, layer)
		{
			Operator = area.Properties["Operator"].ToString();
			ApplicationYear = area.Properties["ApplicationYear"].ToString().ParseInt();
			SetLicencees(area);
		}

		private void SetLicencees(Feature licence)
		{
			var licencees = JsonConvert.DeserializeObject<Licensee[]>(licence.Properties["Licensees"].ToString());
			Licencees.AddRange(licencees);
		}

		/// <summary>
		/// Has no dependencies to resolve, so the base hook is overridden as a no-op.
		/// </summary>
		protected override void CheckDependencies()
		{
		}
	}
}
