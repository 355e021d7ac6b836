/*
 * Saves a PlotSource as a string dictionary of file data plus plot type names, and parses them
 * back with fallbacks. Key names come from LogDataDto. Enum values are stored as their names.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Util;
using Dorvorio.IO.Serialization;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Models.ApplicationSettings.WellView
{
	public class LogSourceDto : ISerializable<PlotSource>
	{
		public Dictionary<string, string> LogData;
		public string PlotItemType;
		public string PlotInputType;
		public string PeriodicType;

		public LogSourceDto(PlotSource source)
		{
			// File data is flattened into key/value pairs under the LogDataDto keys instead of
			// nesting a FileData object.
			LogData = new Dictionary<string, string>
			{
				{ LogDataDto.LogTypeKey, source.FileData.Type.ToString() },
				{ LogDataDto.FileKey, source.FileData.FileName },
				{ LogDataDto.SourceKey, source.FileData.Source },
			};
			PlotItemType = source.ItemType.ToString();
			PlotInputType = source.InputType.ToString();
		}

		public PlotSource ToNiceObject()
		{
			var logType = string.Empty;
			var fileName = string.Empty;
			var source = string.Empty;
			// Empty-string defaults apply only when LogData itself is null; a missing key leaves
			// that value null, because TryGetValue writes default on failure.
			if (LogData != null)
			{
				LogData.TryGetValue(LogDataDto.LogTypeKey, out logType);
				LogData.TryGetValue(LogDataDto.FileKey, out fileName);
				LogData.TryGetValue(LogDataDto.SourceKey, out source);
			}

			var type = logType.ParseEnum(LogType.None);
			var fileData = new FileData(type, fileName, source);

			// If the item type name does not parse, the PeriodicType text goes through
			// PlotParsingExtensions.Parse, which falls back to TraceElement.
			if (!Enum.TryParse(PlotItemType, out PlotItemType plotItemType))
			{
				plotItemType = PeriodicType.Parse();
			}
			
			if (!Enum.TryParse(PlotInputType, out PlotInputType plotInputType))
			{
				// An unreadable input type falls back to Selection.
				plotInputType = Models.WellLogs.PlotInputType.Selection;
			}

			return new PlotSource(fileData, plotItemType, plotInputType);
		}
	}
}
