/*
 * Provides display names for the four portfolio tabs and lists their TabType values in display
 * order. PossibleTabs builds a new array on each access.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.ProductionProfiles;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;

public static class Tabs
{
	public const string Production = "Production";

	public const string CashFlow = "Cash flow";

	public const string Emissions = "Emissions";

	public const string ReservesAndResources = "Reserves and resources";

	public static TabType[] PossibleTabs => new TabType[4]
	{
		TabType.Production,
		TabType.CashFlow,
		TabType.Emissions,
		TabType.ReservesAndResources
	};
}
