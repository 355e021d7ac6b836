/*
 * Holds production series names, unit labels, two named physical constants, and a table of
 * per-unit, per-series conversion factors. TypesSorted fixes the display order with Summary last.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;

public static class Production
{
	/// <summary>
	/// Pairs one hydrocarbon unit and one series type with a single float factor, stored in
	/// Formula.
	/// </summary>
	public class UnitConversion
	{
		public readonly HcUnit Unit;

		public readonly string Type;

		public readonly float Formula;

		public UnitConversion(HcUnit unit, string type, float formula)
		{
			Unit = unit;
			Type = type;
			Formula = formula;
		}
	}

	public const string Oil = "Oil";

	public const string Gas = "Gas";

	public const string Cond = "Cond";

	public const string Ngl = "NGL";

	public const string Summary = "Summary";

	public const string Kboepd = "kboepd";

	public const string Mmboe = "mmboe";

	/// <summary>
	/// TextMeshPro rich text that renders a superscript 3 at a smaller size.
	/// </summary>
	public const string MillSm3oe = "mill. Sm<sup><size=16>3</size></sup> o.e.";

	public const float Sm3ToBoe = 6.2898f;

	public const float DaysInYear = 365.25f;

	public static string[] TypesSorted => new string[5] { "Oil", "NGL", "Cond", "Gas", "Summary" };

	/// <summary>
	/// Holds exactly one entry for each of the five series under kboepd and under millSm3oe. NGL is
	/// the only series whose factors differ from the others in each unit.
	/// </summary>
	public static readonly UnitConversion[] Conversions = new UnitConversion[10]
	{
		new UnitConversion(HcUnit.kboepd, "Oil", 17.220535f),
		new UnitConversion(HcUnit.kboepd, "Gas", 17.220535f),
		new UnitConversion(HcUnit.kboepd, "Cond", 17.220535f),
		new UnitConversion(HcUnit.kboepd, "NGL", 32.719017f),
		new UnitConversion(HcUnit.kboepd, "Summary", 17.220535f),
		new UnitConversion(HcUnit.millSm3oe, "Oil", 1f),
		new UnitConversion(HcUnit.millSm3oe, "Gas", 1f),
		new UnitConversion(HcUnit.millSm3oe, "Cond", 1f),
		new UnitConversion(HcUnit.millSm3oe, "NGL", 1.9f),
		new UnitConversion(HcUnit.millSm3oe, "Summary", 1f)
	};
}
