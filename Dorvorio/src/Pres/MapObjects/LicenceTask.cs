/*
 * Holds one licence task. The first five values are get-only properties set once in the
 * constructor, while the two dates, the wellbore and the activity are public mutable fields.
 */
using System;

namespace Dorvorio.Pres.MapObjects
{
	public class LicenceTask
	{
		public string TaskName { get; }
		public int TaskId { get; }
		public string TaskType { get; }
		public string TaskStatus { get; }
		public string Category { get; }
		public DateTime ExpiryDate;
		public string WellboreIfDrilled;
		public DateTime LicenceValidTo;
		public string LicencingActivity;

		/// <summary>
		/// Licence builds these with JsonConvert; with no parameterless constructor, Json.NET uses
		/// this one and matches its parameters to JSON names.
		/// </summary>
		public LicenceTask(string taskName, int taskId, string taskType, string taskStatus, string category, DateTime expiryDate, string wellboreIfDrilled, DateTime licenceValidTo, string licencingActivity)
		{
			TaskName = taskName;
			TaskId = taskId;
			TaskType = taskType;
			TaskStatus = taskStatus;
			Category = category;
			ExpiryDate = expiryDate;
			WellboreIfDrilled = wellboreIfDrilled;
			LicenceValidTo = licenceValidTo;
			LicencingActivity = licencingActivity;
		}
	}
}
