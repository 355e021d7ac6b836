/*
 * Parses a chronostratigraphy payload into depth intervals and groups them by level for plotting.
 * SetData deserialises the JSON array in WellMetadata.Values into All, then splits it into System,
 * Series and Stage arrays by the Level field, keeping one entry per stage name. It also records in
 * AvailableLevels which of those three levels have any entries. GetData hands back the array for a
 * requested PlotItemType, and each interval works out its colour from its stage name once and then
 * caches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Models.WellLogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
	public class ChronoStratigraphies : IWellMetadataObject
	{
		public PlotItemType Type => PlotItemType.Chrono;

		/// <summary>
		/// A new array is built on every read, and its order fixes the order of AvailableLevels.
		/// </summary>
		public static PlotItemType[] SubTypes => new PlotItemType[]
		{
			PlotItemType.ChronoSystem,
			PlotItemType.ChronoSeries,
			PlotItemType.ChronoStage
		};

		public string Source { get; private set; }
		/// <summary>
		/// These arrays start empty rather than null, so HasData and GetData are usable before
		/// SetData runs.
		/// </summary>
		public ChronoStratigraphy[] All { get; private set; } = Array.Empty<ChronoStratigraphy>();
		public ChronoStratigraphy[] System { get; private set; } = Array.Empty<ChronoStratigraphy>();
		public ChronoStratigraphy[] Series { get; private set; } = Array.Empty<ChronoStratigraphy>();
		public ChronoStratigraphy[] Stage { get; private set; } = Array.Empty<ChronoStratigraphy>();
		public PlotItemType[] AvailableLevels { get; private set; } = Array.Empty<PlotItemType>();

		public bool HasData => All.HasContent();

		/// <summary>
		/// Any exception from parsing or grouping is logged and reported as false instead of
		/// propagating. A payload that parses to an empty array also returns false through HasData.
		/// </summary>
		public bool SetData(WellMetadata source)
		{
			try
			{
				Source = source.Source;
				var data = source.Values.ToString();
				All = JsonConvert.DeserializeObject<ChronoStratigraphy[]>(data);
				System = All.Where(s => s.LevelName == "System").DistinctBy(s => s.StageName).ToArray();
				Series = All.Where(s => s.LevelName == "Series").DistinctBy(s => s.StageName).ToArray();
				Stage = All.Where(s => s.LevelName == "Stage").DistinctBy(s => s.StageName).ToArray();
				AvailableLevels = GetAvailableLevels().ToArray();
				return HasData;
			}
			catch (Exception exception)
			{
				Debug.LogError($"Failed parsing Chronostratigraphy.\n{exception}");
			}
			return false;
		}

		/// <summary>
		/// Walks SubTypes in order and yields each level whose array has content. For example, data
		/// with only Series and Stage rows gives ChronoSeries then ChronoStage.
		/// </summary>
		private IEnumerable<PlotItemType> GetAvailableLevels()
		{
			foreach (var type in SubTypes)
			{
				switch (type)
				{
					case PlotItemType.ChronoSystem:
						if (System.HasContent())
							yield return PlotItemType.ChronoSystem;
						continue;
					case PlotItemType.ChronoSeries:
						if (Series.HasContent())
							yield return PlotItemType.ChronoSeries;
						continue;
					case PlotItemType.ChronoStage:
						if (Stage.HasContent())
							yield return PlotItemType.ChronoStage;
						continue;
				}
			}
		}

		/// <summary>
		/// Chrono returns the ungrouped list, and any type other than the three levels throws.
		/// </summary>
		public ChronoStratigraphy[] GetData(PlotItemType itemType)
		{
			switch (itemType)
			{
				case PlotItemType.Chrono:
					return All;
				case PlotItemType.ChronoSystem:
					return System;
				case PlotItemType.ChronoSeries:
					return Series;
				case PlotItemType.ChronoStage:
					return Stage;

				default:
					throw new NotSupportedException(itemType.ToString());
			}
		}
	}

	public class ChronoStratigraphy : IWelltop
	{
		public string Name => StageName;
		/// <summary>
		/// The colour is looked up from Name on first read and stored in _color, so a later change
		/// to StageName does not change it.
		/// </summary>
		public Color Color
		{
			get
			{
				if (_color == null)
					_color = StratigraphyExtensions.GetStratigraphyColor(Name);
				return _color.Value;
			}
		}

		private Color? _color;

		[JsonProperty("Stage Name")] public string StageName { get; set; }
		[JsonProperty("Level")] public string LevelName { get; set; }

		[JsonProperty("Base Depth")] public double BaseDepth { get; set; }
		[JsonProperty("Top Depth")] public double TopDepth { get; set; }

		/// <summary>
		/// Unlike Casing.GetDepthRange, the depths keep their sign here; the doubles are narrowed
		/// to float.
		/// </summary>
		public FloatRange DepthRange => new FloatRange((float) TopDepth, (float) BaseDepth);
	}
}
