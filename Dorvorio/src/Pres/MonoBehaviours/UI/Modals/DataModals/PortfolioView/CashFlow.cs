/*
 * Provides the cash-flow series names, the plot label and the unit as constants. The same strings
 * are matched by the cash-flow colour cases in Utility.GetColor.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;

public static class CashFlow
{
	public const string Opex = "Opex";

	public const string Capex = "Capex";

	public const string TaxPayable = "Tax payable";

	public const string PostTaxCashFlow = "Post tax cash flow";

	public const string Revenue = "Revenue";

	public const string Summary = "Summary";

	public const string PlotLabel = "MNOK forecast real term, historical nominal";

	public const string Unit = "MNOK";

	/// <summary>
	/// Each access builds a new array, which gives the fixed series order used for display.
	/// </summary>
	public static string[] TypesSorted => new string[5] { "Opex", "Capex", "Tax payable", "Revenue", "Post tax cash flow" };
}
