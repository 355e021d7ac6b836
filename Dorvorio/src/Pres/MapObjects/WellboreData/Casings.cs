/*
 * Parses the casing records of one well from a WellMetadata entry and splits them into casing and
 * bit-size views. SetData picks a JSON shape by the source name, converts each DTO into a Casing,
 * then filters All into the two collections with Casing.IsValid. GetData returns one of those
 * collections by plot item type.
 */
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.Utils.Collections;
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MapObjects.WellboreData;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
	public class Casings : IWellMetadataObject
	{
		public Casing[] All { get; private set; } = Array.Empty<Casing>();
		public Casing[] CasingCollection { get; private set; } = Array.Empty<Casing>();
		public Casing[] BitSizeColleciton { get; private set; } = Array.Empty<Casing>();

		public PlotItemType Type => PlotItemType.Casing;				
		public string Source { get; private set; }	
		
		public bool HasData	=> All.HasContent();
		public bool HasCasing => CasingCollection.HasContent();
		public bool HasBitSizes	=> BitSizeColleciton.HasContent();

		private event Action OnCasingsUpdated;

		public bool SetData(WellMetadata source)
		{
			try
			{
				Source = source.Source;
				var jsonString = source.Values.ToString();
				// For these three source names the JSON is tried first as a bare array of DTOs; if
				// that throws, it is read as an object whose "Casing" key holds the array. A
				// source name outside both branches leaves All unchanged.
				if (Source.Equals("Norwegian Petroleum Directorate") || Source.Equals("NPD") || Source.Equals("Diskos"))
				{
					try
					{
						var data = JsonConvert.DeserializeObject<NpdDiskosCasingDto[]>(jsonString);
						All = data.Select(x => new Casing(x)).ToArray();
					}
					catch (Exception e)
					{
						Debug.LogError(
							$"Failed parsing casing to direct array. Trying again with the other other structure.\n{e}");

						var list =
							JsonConvert.DeserializeObject<Dictionary<string, NpdDiskosCasingDto[]>>(jsonString)[
								"Casing"];
						All = list.Select(x => new Casing(x)).ToArray();
					}
				}
				else if (Source.Equals("BELNEZA"))
				{
					var list = JsonConvert.DeserializeObject<Dictionary<string, BelnezaCasingDto[]>>(jsonString)
						["Casing"];
					All = list.Select(x => new Casing(x)).ToArray();
				}

				// A casing can land in both collections or in neither, depending on IsValid for
				// each plot type.
				CasingCollection = All.Where(c => c.IsValid(PlotItemType.Casing)).ToArray();
				BitSizeColleciton = All.Where(c => c.IsValid(PlotItemType.BitSize)).ToArray();

				//Check to see if data were successfully parsed
				if (!HasData)
				{
					return false;
				}
				
				OnCasingsUpdated?.Invoke();
				OnCasingsUpdated = null;
				return true;

			}
			catch (Exception e)
			{
				// A null source name, a missing "Casing" key, or JSON that fits neither shape ends
				// up here, and SetData reports false.
				Debug.LogError($"Failed parsing casing.\n{e}");
				return false;
			}
		}

		public Casing[] GetData(PlotItemType itemType)
		{
			switch (itemType)
			{
				case PlotItemType.Casing:
					return CasingCollection;
				case PlotItemType.BitSize: 
					return BitSizeColleciton;
				default:
					// Only Casing and BitSize are supported; any other type throws.
					throw new NotSupportedException(itemType.ToString());
			}
		}
	}
}
