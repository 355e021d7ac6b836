namespace Dorvorio.Shared.Models.Generic.Countries
{
	/// <summary>
	/// Countries of the data sources, by ISO 3166 alpha-2 code. NotSet is the default for an
	/// unknown country; Norway is another name for NO.
	/// </summary>
	public enum Country
	{
		NotSet,
		NO,
		GB,
		US,
		NL,
		DE,
		DK,
		NG,
		ZA,
		GQ,
		NA,
		Norway = NO
	}
}
