/*
 * Contract for one company's share within a from-to date range.
 */
using System;

namespace Dorvorio.Shared.Models.Generic.Assets
{
	public interface ILicensee
	{
		string CompanyName { get; }
		double CompanyShare { get; }
		DateTime FromDate { get; }
		DateTime ToDate { get; }
	}
}
