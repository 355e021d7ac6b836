/*
 * Defines the dictionary key names shared with LogSourceDto; its own conversion ignores the source
 * and returns an empty FileData of type None.
 */
using Dorvorio.IO.Serialization;
using Dorvorio.Models.WellLogs;

namespace Dorvorio.Models.ApplicationSettings.WellView
{
	public class LogDataDto : ISerializable<FileData>
	{
		public const string LogTypeKey = "LogType";
		public const string FileKey = "File";
		public const string SourceKey = "Source";

		public LogDataDto(FileData source)
		{
			
		}
		
		public FileData ToNiceObject()
		{
			return new FileData(LogType.None, string.Empty, string.Empty);
		}
		
	}
}
