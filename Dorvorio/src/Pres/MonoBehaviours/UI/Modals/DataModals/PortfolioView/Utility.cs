/*
 * Resolves the colour for a series on a given tab and groups resource classes into four display
 * groups. Reserves-and-resources series use the production colours. Production colours come from a
 * ColorManager lookup, while cash-flow and emission colours are fixed hex values. Unknown names
 * are handled differently per tab: production throws, cash flow logs an error and returns a random
 * colour, and emissions return white.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Graphs;
using System;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.ProductionProfiles;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;

public static class Utility
{
	public const string RCUnknown = "Unknown";

	public const string RC13 = "RC1-3";

	public const string RC47 = "RC4-7";

	public const string RC8 = "RC8";

	/// <summary>
	/// A colorManager argument can be passed to override the singleton. When it is null, the
	/// singleton instance is used.
	/// </summary>
	public static Color GetColor(TabType tab, string colorName, Color summaryThemeColor, ColorManager colorManager = null)
	{
		if (tab == TabType.ReservesAndResources)
		{
			tab = TabType.Production;
		}

		if (colorManager == null)
		{
			colorManager = Singleton<ColorManager>.Instance;
		}

		switch (tab)
		{
			case TabType.Production:
				// On the production tab (and therefore also for reserves), Summary uses the
				// caller's theme colour. Other names go through GetColorName, which throws for
				// anything unmapped.
				if (colorName == "Summary")
				{
					return summaryThemeColor;
				}

				return ColorTools.ToUnityColor(colorManager.GetColor("Custom hydrocarbon type", GetColorName()), 1f);
			case TabType.CashFlow:
				switch (colorName)
				{
					case "Revenue":
						return ColorTools.FromHex("#DB354E");
					case "Post tax cash flow":
						return ColorTools.FromHex("#4557DA");
					case "Tax payable":
						return ColorTools.FromHex("#898989");
					case "Capex":
						return ColorTools.FromHex("#49C636");
					case "Opex":
						return ColorTools.FromHex("#F8DB20");
					case "Summary":
						return summaryThemeColor;
					default:
						Debug.LogError("Can't find color for cash flow type: " + colorName);
						return ColorTools.Random();
				}
			case TabType.Emissions:
				switch (colorName)
				{
					case "CO<sub><size=16>2</size></sub> Discharge (total)":
						return ColorTools.FromHex("#277A40");
					case "NO<sub><size=16>x</size></sub> Discharge (total)":
						return ColorTools.FromHex("#763C7F");
					default:
						return Color.white;
				}
			// Only tabs other than the four handled above reach this branch and throw.
			default:
				throw new ArgumentOutOfRangeException("tab", tab, null);
		}
		// Converts production series names into the lowercase keys used for the ColorManager
		// lookup. For example, "Cond" becomes "condensate" and "Summary" becomes "oil
		// equivalents".
		string GetColorName()
		{
			return colorName switch
			{
				"Oil" => "oil",
				"Cond" => "condensate",
				"Gas" => "gas",
				"NGL" => "ngl",
				"Summary" => "oil equivalents",
				_ => throw new Exception("Can't find a matching color-name for: " + colorName), 
			};
		}
	}

	/// <summary>
	/// Maps every listed ResourceClass to one of four group labels. For example, RC5 becomes
	/// "RC4-7" and CommittedForSale becomes "RC8". Any other value throws.
	/// </summary>
	public static string GetResourceClassGroup(this ResourceClass rc)
	{
		return rc switch
		{
			ResourceClass.Unknown => "Unknown", 
			ResourceClass.RC1 or ResourceClass.RC2 or ResourceClass.RC3 or ResourceClass.BasedOnNPDAssumption or ResourceClass.RC1C or ResourceClass.RC2C => "RC1-3", 
			ResourceClass.RC4 or ResourceClass.RCContingentFieldsInPDO or ResourceClass.RC4C or ResourceClass.RC5 or ResourceClass.RC6 or ResourceClass.RC7 => "RC4-7", 
			ResourceClass.TransferredFromNoResource or ResourceClass.CommittedForSale => "RC8", 
			_ => throw new ArgumentOutOfRangeException("rc", rc, null), 
		};
	}

	/// <summary>
	/// Returns the four group labels in display order, with Unknown last.
	/// </summary>
	public static string[] GetResourceClassGroupDefaultOrder()
	{
		return new string[4] { "RC1-3", "RC4-7", "RC8", "Unknown" };
	}
}
