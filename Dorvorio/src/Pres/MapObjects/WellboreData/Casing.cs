/*
 * Gathers casing and drill-bit interval records from two DTO shapes into one Casing object and
 * answers per-plot-item questions about it. The NpdDiskosCasingDto constructor copies every casing
 * and bit-size field. The BelnezaCasingDto constructor fills only the casing diameter and casing
 * depths, leaving CasingType null and the bit-size fields unset. GetDepthRange does no checking of
 * its own, so IsValid for the same PlotItemType is what screens out unusable rows.
 */
using System;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.Utils;
using Newtonsoft.Json;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
	public class Casing
	{
		public string CasingType;
		public string CasingDiameterInchFormatted;
		public float CasingDiameterInchCalculated;

		public string BitSizeInchFormatted;
		public float BitSizeInchCalculated;

		/// <summary>
		/// IsValid requires these depths to be non-negative, and GetDepthRange flips their sign.
		/// </summary>
		public float CasingTopDepth;
		public float CasingBaseDepth;

		public float BitSizeTopDepth;
		public float BitSizeBaseDepth;

		public string CasingComment;

		public Casing(NpdDiskosCasingDto dto)
		{
			CasingType = dto.CasingType;
			CasingDiameterInchFormatted = dto.CasingDiameterInchFormatted;
			CasingDiameterInchCalculated = dto.CasingDiameterInchCalculated;

			BitSizeInchFormatted = dto.BitSizeInchFormatted;
			BitSizeInchCalculated = dto.BitSizeInchCalculated;

			CasingTopDepth = dto.CasingTopDepth;
			CasingBaseDepth = dto.CasingBaseDepth;

			BitSizeTopDepth = dto.BitSizeTopDepth;
			BitSizeBaseDepth = dto.BitSizeBaseDepth;

			CasingComment = dto.CasingComment;

		}

		/// <summary>
		/// BELNEZA rows carry one diameter and no type, so CasingType stays null and every bit-size
		/// field keeps its default.
		/// </summary>
		public Casing(BelnezaCasingDto dto)
		{
			CasingDiameterInchCalculated = dto.CasingDiameters;
			CasingTopDepth = dto.TopDepth;
			CasingBaseDepth = dto.BaseDepth;
		}

		/// <summary>
		/// Negates both ends so that deeper points get lower values. For example, casing from 100
		/// to 250 gives FloatRange(-100, -250); any type other than Casing or BitSize throws.
		/// </summary>
		public FloatRange GetDepthRange(PlotItemType itemType)
		{
			switch (itemType)
			{
				case PlotItemType.Casing:
					return new FloatRange(-CasingTopDepth, -CasingBaseDepth);
				case PlotItemType.BitSize:
					return new FloatRange(-BitSizeTopDepth, -BitSizeBaseDepth);
				default:
					throw new NotSupportedException(itemType.ToString());
			}
		}

		public bool IsValid(PlotItemType itemType)
		{
			// The extra >= 0 test rejects negative depths and sizes on top of whatever
			// IsValidValue checks.
			bool IsValidNumber(float number) => number.IsValidValue() && number >= 0;

			switch (itemType)
			{
				case PlotItemType.Casing:
					// A null CasingType, as from the BELNEZA constructor, matches none of these
					// labels and falls through to the numeric checks.
					switch (CasingType)
					{
						case "":
						case "OPEN HOLE":
						case "PILOT HOLE":
						case "PROD":
							return false;
					}
					return IsValidNumber(CasingTopDepth)
						&& IsValidNumber(CasingBaseDepth)
						&& IsValidNumber(CasingDiameterInchCalculated);

				case PlotItemType.BitSize:
					// Only empty and PILOT HOLE are excluded here, so OPEN HOLE and PROD rows can
					// still plot as bit size while being hidden as casing.
					switch (CasingType)
					{
						case "":
						case "PILOT HOLE":
							return false;
					}
					return IsValidNumber(BitSizeTopDepth)
						&& IsValidNumber(BitSizeBaseDepth)
						&& IsValidNumber(BitSizeInchCalculated);
				default:
					throw new NotSupportedException(itemType.ToString());
			}
		}
	}

	public class NpdDiskosCasingDto
	{
		public string WellboreName { get; set; }
		public string CasingType { get; set; }
		public string CasingDiameterInchFormatted { get; set; }
		public float CasingDiameterInchCalculated { get; set; }
		public string CasingComment { get; set; }
		public string BitSizeInchFormatted { get; set; }
		public float BitSizeInchCalculated { get; set; }
		public float CasingTopDepth { get; set; }
		public float CasingBaseDepth { get; set; }
		public float BitSizeTopDepth { get; set; }
		public float BitSizeBaseDepth { get; set; }

		public NpdDiskosCasingDto(string wellboreName, string casingType, string casingDiameterInchFormatted,
			float casingDiameterInchCalculated, string casingComment, string bitSizeInchFormatted,
			float bitSizeInchCalculated, float casingTopDepth, float casingBaseDepth, float bitSizeTopDepth,
			float bitSizeBaseDepth)
		{
			WellboreName = wellboreName;
			CasingType = casingType;
			CasingDiameterInchFormatted = casingDiameterInchFormatted;
			CasingDiameterInchCalculated = casingDiameterInchCalculated;
			CasingComment = casingComment;
			BitSizeInchFormatted = bitSizeInchFormatted;
			BitSizeInchCalculated = bitSizeInchCalculated;
			CasingTopDepth = casingTopDepth;
			CasingBaseDepth = casingBaseDepth;
			BitSizeTopDepth = bitSizeTopDepth;
			BitSizeBaseDepth = bitSizeBaseDepth;
		}
	}

	/// <summary>
	/// JsonProperty attributes map the space-separated keys of the BELNEZA JSON onto these
	/// properties.
	/// </summary>
	public class BelnezaCasingDto
	{
		[JsonProperty("Wellbore Name")]
		public string WellboreName { get; set; }
		[JsonProperty("Top Depth")]
		public float TopDepth { get; set; }
		[JsonProperty("Base Depth")]
		public float BaseDepth { get; set; }

		[JsonProperty("Casing Diameters")]
		public float CasingDiameters { get; set; }

		public BelnezaCasingDto(string wellboreName, float topDepth, float baseDepth, float casingDiameters)
		{
			WellboreName = wellboreName;
			TopDepth = topDepth;
			BaseDepth = baseDepth;
			CasingDiameters = casingDiameters;
		}
	}
}
