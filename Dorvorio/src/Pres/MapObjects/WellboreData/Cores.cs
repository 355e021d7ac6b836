/*
 * Turns a well's core metadata into Core intervals, converting feet to metres where needed.
 * SetData chooses a parser by the Source string. The NPD and Diskos names read NpdCoreDto records,
 * first as a bare array and then from an object keyed "Cores"; the BELNEZA name reads
 * BelnezaCoreDto records from such an object. Any other source leaves Collection as it was, so
 * HasData then reflects the previous load. Subscribers to OnCoresUpdated run once after a
 * non-empty load and are then removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
	/// <summary>
	/// Core intervals for one well, read from either an NPD or Diskos payload or a BELNEZA payload.
	/// </summary>
	public class Cores : IWellMetadataObject
	{
		public PlotItemType Type => PlotItemType.Core;
		public string Source { get; private set; }

		public event Action OnCoresUpdated;

		public Core[] Collection = Array.Empty<Core>();
		public bool HasData => Collection.HasContent();

		/// <summary>
		/// Only the first entry is used, and an empty list changes nothing.
		/// </summary>
		public void SetData(List<WellMetadata> data)
		{
			if (data.Count == 0)
				return;
			SetData(data.First());
		}

		public bool SetData(WellMetadata source)
		{
			// A core is kept when at least one of its ends lies below zero depth; BELNEZA cores skip
			// this filter.
			bool IsValid(Core core) => core.CoreIntervalTop > 0 || core.CoreIntervalBottom > 0;

			Source = source.Source;
			var dataJson = source.Values.ToString();

			if (Source.Equals("Norwegian Petroleum Directorate")
			 || Source.Equals("NPD")
			 || Source.Equals("Diskos"))
			{
				try
				{
					var coreRootObject = JsonConvert.DeserializeObject<NpdCoreDto[]>(dataJson);
					Collection = coreRootObject.Select(x => new Core(x)).Where(IsValid).ToArray();
				}
				catch (Exception e)
				{
					// If the keyed form also fails to parse, or has no "Cores" key, the exception
					// leaves SetData.
					Debug.LogError($"Failed parsing cores to direct array. Trying again with the other other structure.\n{e}");
					var coreRootObject = JsonConvert.DeserializeObject<Dictionary<string, NpdCoreDto[]>>(dataJson);
					var coreArray = coreRootObject["Cores"];
					Collection = coreArray.Select(x => new Core(x)).Where(IsValid).ToArray();
				}
			}
			else if (Source.Equals("BELNEZA"))
			{
				var coreRootObject = JsonConvert.DeserializeObject<Dictionary<string, BelnezaCoreDto[]>>(dataJson);
				var coreArray = coreRootObject["Cores"];
				Collection = coreArray.Select(x => new Core(x)).ToArray();
			}
			// Returning false here leaves OnCoresUpdated subscribed, so it still fires after a
			// later successful load.
			if (!HasData)
				return false;

			OnCoresUpdated?.Invoke();
			OnCoresUpdated = null;
			return true;
		}
	}

	public class Core
	{
		public int CoreNumber { get; }
		public float CoreIntervalTop { get; }
		public float CoreIntervalBottom { get; }
		public string CoreIntervalUnitOfMeasurement { get; }
		public bool CoreSampleAvailable { get; }
		public DateTime CoreDate { get; }

		public Core(int coreNumber, float coreIntervalTop, float coreIntervalBottom, string coreIntervalUnitOfMeasurement, string coreSampleAvailable, DateTime coreDate)
		{
			CoreNumber = coreNumber;

			// The comparison is exact, so any other text, including "yes", gives false.
			CoreSampleAvailable = coreSampleAvailable.Equals("YES");
			CoreDate = coreDate;
			CoreIntervalUnitOfMeasurement = coreIntervalUnitOfMeasurement;
			// ParseUoM treats any unit string containing a lowercase "m" as metric. "ft" therefore
			// converts through FeetToMeters, while "M" also counts as feet.
			var isFeet = ParseUoM(coreIntervalUnitOfMeasurement) == UnitSystem.Imperial;
			CoreIntervalTop = isFeet ? coreIntervalTop.FeetToMeters() : coreIntervalTop;
			CoreIntervalBottom = isFeet ? coreIntervalBottom.FeetToMeters() : coreIntervalBottom;
		}

		public Core(NpdCoreDto dto)
		: this(dto.CoreNumber,
			dto.CoreIntervalTop,
			dto.CoreIntervalBottom,
			dto.CoreIntervalUnitOfMeasurement,
			dto.CoreSampleAvailable,
			dto.CoreDate)
		{ }

		/// <summary>
		/// No unit conversion happens here: depths are taken as given, the unit stays null and
		/// CoreSampleAvailable stays false.
		/// </summary>
		public Core(BelnezaCoreDto dto)
		{
			CoreNumber = BelnezaCoreNameToCoreNumber(dto.CoreName);
			CoreIntervalTop = dto.TopDepth;
			CoreIntervalBottom = dto.BaseDepth;
			CoreDate = default;
		}

		/// <summary>
		/// Strips "Core " and parses the rest, so "Core 3" gives 3. A name like "Core 3A" fails to
		/// parse and gives 0.
		/// </summary>
		private int BelnezaCoreNameToCoreNumber(string coreName)
		{
			var coreNumber = 0;
			int.TryParse(coreName.Replace("Core ", ""), out coreNumber);
			return coreNumber;
		}

		private UnitSystem ParseUoM(string title)
		{
			if (title.Contains("m"))
				return UnitSystem.Metric;
			else
				return UnitSystem.Imperial;
		}
	}

	/// <summary>
	/// Core reads only the number, interval, unit, sample flag and date from this record; the other
	/// fields stay on the DTO.
	/// </summary>
	public class NpdCoreDto
	{
		public string WellboreName { get; set; }
		public int CoreNumber { get; set; }
		public float CoreIntervalTop { get; set; }
		public float CoreIntervalBottom { get; set; }
		public string CoreIntervalUnitOfMeasurement { get; set; }
		public float CoreTotalLength { get; set; }
		public int NumberOfCores { get; set; }
		public string CoreSampleAvailable { get; set; }
		public int WellboreNpdId { get; set; }
		public DateTime CoreDate { get; set; }
		public DateTime DateUpdated { get; set; }

		public NpdCoreDto(string wellboreName, int coreNumber, float coreIntervalTop, float coreIntervalBottom, string coreIntervalUnitOfMeasurement, float coreTotalLength, int numberOfCores, string coreSampleAvailable, int wellboreNpdId, DateTime coreDate, DateTime dateUpdated)
		{
			WellboreName = wellboreName;
			CoreNumber = coreNumber;
			CoreIntervalTop = coreIntervalTop;
			CoreIntervalBottom = coreIntervalBottom;
			CoreIntervalUnitOfMeasurement = coreIntervalUnitOfMeasurement;
			CoreTotalLength = coreTotalLength;
			NumberOfCores = numberOfCores;
			CoreSampleAvailable = coreSampleAvailable;
			WellboreNpdId = wellboreNpdId;
			CoreDate = coreDate;
			DateUpdated = dateUpdated;
		}
	}

	/// <summary>
	/// This record has no unit field, which is why Core uses its depths unconverted.
	/// </summary>
	public class BelnezaCoreDto
	{
		[JsonProperty("Wellbore Name")]
		public string WellboreName { get; set; }
		[JsonProperty("Top Depth")]
		public float TopDepth { get; set; }
		[JsonProperty("Base Depth")]
		public float BaseDepth { get; set; }

		[JsonProperty("Core Name")]
		public string CoreName { get; set; }

		public BelnezaCoreDto(string wellboreName, float topDepth, float baseDepth, string coreName)
		{
			WellboreName = wellboreName;
			TopDepth = topDepth;
			BaseDepth = baseDepth;
			CoreName = coreName;
		}
	}
}
