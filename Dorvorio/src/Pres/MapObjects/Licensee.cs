/*
 * Holds one company's stake in a licence. It is built either from JSON, as Licence does for its
 * "Licensees" property, through the attributed constructor, or from plain strings, where the share
 * text is converted to a number.
 */
using System;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using Dorvorio.Shared.Models.Internal.Utils;
using Newtonsoft.Json;

namespace Dorvorio.Pres.MapObjects
{
	public class Licensee : ILicensee
	{
		/// <summary>
		/// Json.NET matches these parameters to the JsonProperty names below, so the JSON fields
		/// CompanyLongName, Interest, DateLicenseeValidFrom and DateLicenseeValidTo fill this
		/// object.
		/// </summary>
		[JsonConstructor]
		public Licensee(string companyName, double companyShare, string licenseeFrom, string licenseeTo)
		{
			CompanyName = companyName;
			CompanyShare = companyShare;
			LicenseeFrom = licenseeFrom;
			LicenseeTo = licenseeTo;
		}
		public Licensee(string companyName, string companyShare, string fromDate, string toDate)
		{
			CompanyName = companyName;
			CompanyShare = Conversions.ParseDouble(companyShare);
			LicenseeFrom = fromDate;
			LicenseeTo = toDate;
		}
		[JsonProperty("CompanyLongName")]
		public string CompanyName { get; }
		[JsonProperty("Interest")]
		public double CompanyShare { get; }
		[JsonProperty("DateLicenseeValidFrom")]
		public string LicenseeFrom { get; }

		/// <summary>
		/// Parsed on every read with DateTime.Parse under the current culture; unparsable text
		/// throws FormatException and null throws ArgumentNullException.
		/// </summary>
		public DateTime FromDate => DateTime.Parse(LicenseeFrom);
		[JsonProperty("DateLicenseeValidTo")]
		public string LicenseeTo { get; }
		/// <summary>
		/// Same parsing as FromDate, applied to LicenseeTo.
		/// </summary>
		public DateTime ToDate => DateTime.Parse(LicenseeTo);
	}
}
