/*
 * Provides emission series labels as TextMeshPro rich text, with subscripts set at a smaller size,
 * together with their unit and display order.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;

public static class Emissions
{
	public const string Co2RichText = "CO<sub><size=16>2</size></sub> Discharge (total)";

	public const string NoxRichText = "NO<sub><size=16>x</size></sub> Discharge (total)";

	public const string Unit = "mill. tonnes";

	public static string[] TypesSorted => new string[2] { "CO<sub><size=16>2</size></sub> Discharge (total)", "NO<sub><size=16>x</size></sub> Discharge (total)" };
}
