/*
 * Turns a plot item type string into PlotItemType. Enum names (and numeric strings, which
 * Enum.TryParse also accepts) map directly. Six other names map through fixed rules. Anything
 * else, including null, ends as TraceElement.
 */
using System;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Models.ApplicationSettings.WellView
{
	public static class PlotParsingExtensions
	{
		public static PlotItemType Parse(this string plotTypeString)
		{
			if (Enum.TryParse(plotTypeString, out PlotItemType type)) return type;
			
			// Example: "Molecule" fails TryParse and returns MajorElement through the rules below.
			if (plotTypeString == "Element") return PlotItemType.TraceElement;
			
			if (plotTypeString == "Molecule") return PlotItemType.MajorElement;

			if (plotTypeString == "ElementRatio") return PlotItemType.RatioElement;
			
			if (plotTypeString == "Mineral") return PlotItemType.Mineral;
			
			if (plotTypeString == "Gamma") return PlotItemType.Gamma;
			
			if (plotTypeString == "Organic") return PlotItemType.Organic;
			
			return PlotItemType.TraceElement;
		}
	}
}
