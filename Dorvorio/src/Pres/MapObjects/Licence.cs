/*
 * Builds a licence map object from a GeoJSON feature by reading status, phase, operator,
 * licensees, tasks and drill statuses, and subscribes it to the licence manager's data-loaded
 * event. Drill statuses come from the static LicenceData array shared by all instances, which must
 * be assigned before any Licence is constructed. Any exception in the constructor is logged and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Core.Managers;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Generic;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using Dorvorio.Shared.Models.GeoJson.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
	public class Licence : LicenceBase
	{
		public List<LicenceTask> Tasks { get; private set; }
		public readonly bool LicenceIsActive;
		public readonly string Phase;
		public readonly string Status;
		public List<string> DrillStatuses { get; private set; }
		/// <summary>
		/// Static and shared by every Licence; SetDrillStatuses loops over it, so a null value
		/// throws during construction.
		/// </summary>
		public static MetaData[] LicenceData;

		public override Shared.Models.Internal.DataManagement.DataType DataType { get; } = Shared.Models.Internal.DataManagement.DataType.Licence;

		public Licence(Feature licence, SubLayer layer) : base(licence, layer)
		{
			try
			{
				// Compared case-insensitively, e.g. "Active" gives true; a missing Status becomes
				// "Not Set" and so gives false.
				LicenceIsActive = licence.GetPropertyIfExists("Status", "Not Set").ToLower() == "active";
				Phase = licence.GetPropertyIfExists("Phase", "Not Set");
				Operator = licence.GetPropertyIfExists("Operator", "Not Set");
				Status = licence.GetPropertyIfExists("Status", "Not Set");
				SetLicencees(licence);
				SetTasks(licence);
				SetDrillStatuses(licence);
				DataManagerFactory.GetJallatorLicenceManager().OnLicenceDataLoaded += RefreshOptions;
			}
			catch (Exception e)
			{
				PlatformSpecificCodeSwitcher.Log($"Stopped during Licence MapObject constructor with message: {e.Message}.", false);
				// A bare throw keeps the original stack trace after logging.
				throw;
			}
		}

		private void SetLicencees(Feature licence)
		{
			if (licence.Properties.ContainsKey("Licensees"))
			{
				Licensee[] licensees = JsonConvert.DeserializeObject<Licensee[]>(licence.Properties["Licensees"].ToString());
				// Appends to the list that the LicenceBase constructor creates.
				Licencees.AddRange(licensees);
			}
		}

		private void SetTasks(Feature licence)
		{
			// Tasks is never null afterwards: it stays empty when there is no "Tasks" property.
			Tasks = new List<LicenceTask>();
			if (licence.Properties.ContainsKey("Tasks"))
			{
				LicenceTask[] tasksArray = JsonConvert.DeserializeObject<LicenceTask[]>(licence.Properties["Tasks"].ToString());
				Tasks = tasksArray.ToList();
			}
		}
		
		private void SetDrillStatuses(Feature licence)
		{
			DrillStatuses = new List<string>();
			string licenceId = licence.GetContentId().ToString();
			// Content ids are matched by their string forms, and the loop returns on the first
			// match, so DrillStatuses holds at most one entry.
			foreach (MetaData md in LicenceData)
			{
				if (md.ReferenceContentId.ToString().Equals(licenceId))
				{
					DrillStatuses.Add(md.Values.ToString());
					return;
				}
			}
		}

		protected override void CheckDependencies()
		{

		}
		/// <summary>
		/// Maps a JSON object whose "result" field holds a MetaData array.
		/// </summary>
		class RootObject
		{
			[JsonProperty("result")]
			public MetaData[] Result { get; set; }
		}
	}
}
