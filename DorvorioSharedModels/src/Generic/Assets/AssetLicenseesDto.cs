using System.Collections.Generic;
using Dorvorio.Models.DataSourceLayer;

namespace Dorvorio.Shared.Models.Generic.Assets
{
	/// <summary>
	/// Wire form of AssetLicensees as the Licensees content holds it; the referenced id is kept as
	/// text.
	/// </summary>
	public class AssetLicenseesDto
	{
		public string ReferenceContentType { get; set; }
		public string ReferenceContentId { get; set; }
		public string ReferenceDataType { get; set; }
		public string ReferenceContentName { get; set; }
		public string Source { get; set; }
		public DataProviderDto DataProvider { get; set; }
		public List<GenericLicensee> Licensees { get; set; }
	}
}
